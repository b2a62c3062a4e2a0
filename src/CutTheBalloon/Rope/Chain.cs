/*
 * Makes a rope link react to a cut. When its CutReceiver fires, the link disables its hinge joint,
 * hides its renderer and asks the parent's UseLineRenderer to split the drawn line at this
 * object's name.
 */
using CutTheBalloon.Util;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Rope
{
    [RequireComponent(typeof(CutReceiver))]
    public class Chain : MonoBehaviour
    {

        private void Start()
        {
            // AddTo ties the subscription to this component, so it is disposed when the component
            // is destroyed.
            gameObject.GetComponent<CutReceiver>().CutCommander.Subscribe(_ =>
            {

                var joint = gameObject.GetComponent<HingeJoint2D>();
                if (joint != null)
                {
                    joint.enabled = false;
                    gameObject.GetComponent<Renderer>().enabled = false;
                }

                var parentLine = gameObject.transform.parent != null ? gameObject.transform.parent.GetComponent<UseLineRenderer>() : null;


                // A non-null parentLine already implies a parent.
                if (gameObject.transform.parent && parentLine != null)
                {
                    parentLine.Split(gameObject.name, true);
                }
            }).AddTo(this);
        }
    }
}

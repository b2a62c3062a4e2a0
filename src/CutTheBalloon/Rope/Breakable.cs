/*
 * Breaks one rope link once it bends or stretches too far from the body its hinge is connected to.
 * After a one-second grace period from enabling, FixedUpdate checks the angle between the two up
 * vectors and then the distance between the two positions. Break disables the joint, turns the
 * collider into a trigger, hides the renderer, spawns a short-lived effect, plays the chain sound
 * and asks the parent's UseLineRenderer to split at this link. With LimitBreakCount, BreakCount is
 * shared by incrementing it on every sibling.
 */
using System;
using CutTheBalloon.Util;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using UnityEngine;

namespace CutTheBalloon.Rope
{
    public class Breakable : MonoBehaviour
    {
        public float BreakAngle = 30;
        public float BreakDistance = 1.3f;
        public bool NewMatPerChunk = true;
        public bool LimitBreakCount = false;
        public int MaxBreakCount = 3;
        public GameObject BreakFx;

        private HingeJoint2D _joint;
        private HingeJoint2D _connectedJoint;
        private Transform _connectedObject;
        private Transform _transform;
        private bool _broken;
        private bool _jointGot;
        private float _time;
        [NonSerialized]
        public int BreakCount;

        private void OnEnable()
        {
            _broken = false;
            _jointGot = false;
            BreakCount = 0;
            if (!_transform) _transform = transform;
            if (!_joint) _joint = GetComponent<HingeJoint2D>();

            // Without a limit, MaxBreakCount becomes 1 because BreakCount was just reset to 0, so
            // the link can break once.
            if (!LimitBreakCount) MaxBreakCount = BreakCount + 1;
            _time = Time.time;
        }

        /// <summary>
        /// Looked up lazily on the first step that has a connected body. _jointGot keeps it cached
        /// until the next OnEnable.
        /// </summary>
        private void GetConnectedObject()
        {
            _connectedObject = _joint.connectedBody.transform;
            _connectedJoint = _connectedObject.GetComponent<HingeJoint2D>();
            _jointGot = true;
        }

        private void FixedUpdate()
        {
            // Skips the first second after enabling, and skips once the shared break count reaches
            // this link's maximum or the link is broken.
            if(!(Time.time > _time + 1f) || BreakCount >= MaxBreakCount || _broken) return;
            if (_joint && _joint.connectedBody)
            {
                //get the connectedObjects joint
                if (!_jointGot) GetConnectedObject();
                if (_connectedJoint)
                {
                    // Vector3.Angle gives 0 to 180 degrees, so with the default BreakAngle 30 a
                    // bend of 31 degrees breaks.
                    var angle = Vector3.Angle(_transform.up, _connectedObject.up);
                    if (angle > BreakAngle) Break();
                }

                //Alternative way of breaking: 
                // A link that broke on its angle this step does not break again.
                if (!_broken && _connectedObject
                    //connected object position
                    && Vector3.Distance(_transform.position, _connectedObject.position) > BreakDistance)
                {
                    Break();
                }
            }

            // A link whose joint is missing, or was disabled elsewhere after its connection was
            // cached, is marked broken so it stops checking.
            if ((!_joint) || (_jointGot && _joint && !_joint.enabled))
            {
                _broken = true;
            }
        }

        private void Break()
        {
            if (LimitBreakCount)
            {
                // Adds one to every child of the shared parent, this link included. With
                // MaxBreakCount 3, all links stop checking after three breaks anywhere in the
                // rope.
                foreach (Transform t in _transform.parent.transform)
                {
                    t.GetComponent<Breakable>().BreakCount += 1;
                }
            }

            if (_joint)
            {
                _joint.enabled = false;
                _transform.GetComponent<Collider2D>().isTrigger = true;
                _transform.GetComponent<Renderer>().enabled = false;
            }

            if (BreakFx)
            {
                var breakFx = Instantiate(BreakFx, _transform.position, Quaternion.identity);
                // The effect instance is destroyed after one second.
                Destroy(breakFx, 1);
            }
            //鎖の接続を外した時に効果音を流す
            this.GetManager<PrimeFramework.Audio.Sound>().SePlayer.Play(Audio.SourceType.Se.ChainBreake, 0f);
            _broken = true;
            
            // The split uses the joint object's name to find where to cut the drawn line.
            if (!_joint || !_joint.transform.parent) return;
            var lR = _joint.transform.parent.GetComponent<UseLineRenderer>();
            if (lR) lR.Split(_joint.name, NewMatPerChunk);
        }
    }
}

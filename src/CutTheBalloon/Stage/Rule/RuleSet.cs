/*
 * Hooks the clear rule found on the serialized object into the scene's GameSequence, so the Gaming
 * state waits for that rule's first clear signal.
 */
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Stage.Rule
{
    public class RuleSet : MonoBehaviour
    {
        [SerializeField] GameObject _rule;

        void Awake()
        {
            var gameSequence = FindObjectOfType<GameSequence>();
            // Returns the first component on that object that implements IRule, or null if there
            // is none.
            var rule = _rule.GetComponent<IRule>();

            // If either the sequence or the rule is missing, it logs an error and attaches
            // nothing.
            if (gameSequence == null || rule == null)
            {
                Debug.LogError("ルールがセットされていません");
                return;
            }

            // Take(1) ensures only one clear signal reaches Gaming, even if the rule emits more.
            var clearEvent = rule.ClearEvent.Take(1);

            //Gaming時にClearルールを受け取る
            gameSequence.GamingState.Do
                .Recieve(_ => clearEvent)
                .AddTo(this);
        }
    }
}

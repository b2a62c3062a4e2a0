/*
 * One-shot cut signal. Cut fires CutCommander at most once, and then CanCut stays false so later
 * calls do nothing.
 */
using PrimeFramework.Utilities;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace CutTheBalloon.Rope
{
    public class CutReceiver : MonoBehaviour
    {
        public Commander CutCommander = new Commander();
        public bool CanCut { get;  private set; } = true;

        public void Cut()
        {
            if (!CanCut) return;
            // Subscribers run before CanCut turns false.
            CutCommander.Done();
            CanCut = false;
        }
    }
}

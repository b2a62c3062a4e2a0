// Stand-in helper for the SDKs' native callback threads (no SDK here): runs SDK callbacks on later engine frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SdkStandIns
{
    /// <summary>Queues SDK callbacks for the start of a later EngineLoop frame; the queue is dropped on Reset.</summary>
    internal static class Later
    {
        private static readonly List<KeyValuePair<int, Action>> Queue = new List<KeyValuePair<int, Action>>();

        static Later()
        {
            EngineLoop.FrameStarted += Run;
            EngineLoop.Resetting += Queue.Clear;
        }

        /// <summary>Runs action when frames more frames have started (1 = the next frame).</summary>
        public static void Frames(int frames, Action action)
        {
            Queue.Add(new KeyValuePair<int, Action>(frames, action));
        }

        private static void Run()
        {
            var due = new List<Action>();
            for (var i = 0; i < Queue.Count; i++)
            {
                var left = Queue[i].Key - 1;
                if (left > 0) { Queue[i] = new KeyValuePair<int, Action>(left, Queue[i].Value); continue; }
                due.Add(Queue[i].Value);
                Queue.RemoveAt(i--);
            }
            foreach (var action in due) action();
        }
    }
}

using UnityEngine;

namespace CutTheBalloon.Hint
{
    /// <summary>
    /// One hint of a stage: shown in HintNumber order, from StartPosition to EndPosition.
    /// </summary>
    public interface IHint
    {
        int HintNumber { get; }
        Vector3 StartPosition { get; }
        Vector3 EndPosition { get; }
        void Show();
        void Hide();
    }
}

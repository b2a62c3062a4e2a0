/*
 * Extends the list item with a base colour, a frame image and a GameObject field; in the editor,
 * OnValidate copies the base colour onto the frame whenever inspector values change.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CutTheBalloon.UI
{
    public class SelectItemBase : ItemBase
    {
        [SerializeField] protected Color _baseColor;
        [SerializeField] protected Image _contentsFrame;
        [SerializeField] protected GameObject _contentsRock;

        protected virtual void OnValidate()
        {
            if (_contentsFrame != null)
            {
                _contentsFrame.color = _baseColor;
            }
        }
    }
}

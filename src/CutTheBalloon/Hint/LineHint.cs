/*
 * Marks one step of the hint walkthrough with a LineRenderer whose first two points give the swipe
 * start and end. Each frame it fades the line's alpha with a flashing value, and HintBehavior
 * shows or hides it and reads its HintNumber to fix the order.
 */
using PrimeFramework.Utilities;
using PrimeFramework.Utilities.Extends;
using UnityEngine;

namespace CutTheBalloon.Hint {
    public class LineHint : MonoBehaviour, IHint {
        private LineRenderer _lineRenderer;

        /// <summary>
        /// Sets the hint's position in the walkthrough; HintBehavior expects each number to be used
        /// by only one hint.
        /// </summary>
        [Range(1, 5)]
        [SerializeField]
        private int _hintNumber = 1;

        private readonly Flashing _flashing = new Flashing();

        private LineRenderer LineRenderer {
            // Falls back to GetComponent when called before Start has cached the renderer.
            get { return _lineRenderer ? _lineRenderer : GetComponent<LineRenderer>(); }
        }

        private void Start() {
            // Sets how fast the alpha oscillates.
            _flashing.AngularFrequency = 3;
            _lineRenderer = GetComponent<LineRenderer>();
        }

        private void Update() {
            float value = _flashing.GetValue();
            // Only the alpha of the start and end colors changes; their RGB values stay as set.
            LineRenderer.startColor = LineRenderer.startColor.ChangeA(value);
            LineRenderer.endColor = LineRenderer.endColor.ChangeA(value);
        }

        public int HintNumber {
            get { return _hintNumber; }
        }

        public void Hide() {
            LineRenderer.enabled = false;
        }

        public void Show() {
            LineRenderer.enabled = true;
        }

        public Vector3 StartPosition {
            // Reads the cached field, so it needs Start to have run first.
            get { return _lineRenderer.GetPosition(0); }
        }

        public Vector3 EndPosition {
            get { return _lineRenderer.GetPosition(1); }
        }
    }
}

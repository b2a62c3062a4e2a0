/*
 * Destroys the jerky as soon as it enters a trigger collider tagged CupInObject.
 */
using UniRx;
using UnityEngine;
using UniRx.Triggers;


namespace CutTheBalloon.Gimmick {
    /// <summary>
    /// ジャーキーのロジック記載
    /// </summary>
    public class Jerky : MonoBehaviour {
        private const string Tag = "CupInObject";

        private void Start() {
            this.OnTriggerEnter2DAsObservable()
                .Where(d => d.CompareTag(Tag))
                .Subscribe(_ => { Destroy(gameObject); });
        }
    }
}

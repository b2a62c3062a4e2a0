/*
 * Lets the player pop a balloon by pressing on it and releasing. A press only arms the balloon if
 * it lands on a collider and a downward raycast from that point hits this balloon. The next mouse
 * release then triggers the CutReceiver, plays the break sound and effect, and publishes the
 * shared Cut event. A separate subscription on the receiver's cut stream destroys the balloon and
 * the holder it hangs from.
 */
using System.Linq;
using CutTheBalloon.Audio;
using CutTheBalloon.Event;
using CutTheBalloon.Rope;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using UniRx;
using UnityEngine;
using UniRx.Triggers;


namespace CutTheBalloon.Gimmick {

    [RequireComponent(typeof(CutReceiver))]
    public class Balloon : MonoBehaviour {
        private bool _isTapped;

        [SerializeField]
        private GameObject _breakFx;

        private void Start() {
            //切断
            gameObject.GetComponent<CutReceiver>()
                .CutCommander
                .Subscribe(_ => {
                    // Destroys the ParentHolder of the first chain holder on this object's
                    // RopeBehavior together with the balloon, so at least one holder must exist
                    // when the cut arrives.
                    Destroy(GetComponent<RopeBehavior>().ChainHolder.First().ParentHolder);
                    Destroy(gameObject);
                }).AddTo(this);

            //タッチしアップした
            this.UpdateAsObservable()
                .Where(_ => !_isTapped)
                .Where(_ => Input.GetMouseButtonDown(0))
                .Subscribe(_ => {
                    if (Input.GetMouseButtonDown(0)) {
                        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        Collider2D collider = Physics2D.OverlapPoint(mousePosition);
                        if (collider) {
                            // OverlapPoint only shows that some collider is under the pointer; the
                            // raycast down from the same point decides whether that collider
                            // belongs to this balloon.
                            if (Physics2D.Raycast(mousePosition, -Vector2.up).collider.gameObject ==
                                gameObject) {
                                _isTapped = true;
                            }
                        }
                    }
                }).AddTo(this);

            // After arming, a mouse-up anywhere on screen completes the cut; _isTapped is never
            // cleared here.
            this.UpdateAsObservable()
                .Where(_ => _isTapped)
                .Where(_ => Input.GetMouseButtonUp(0))
                .Subscribe(_ => {
                    gameObject.GetComponent<CutReceiver>().Cut();
                    if (_breakFx) {
                        this.GetManager<Sound>().SePlayer.Play(SourceType.Se.ChainBreake);

                        // The effect copy is destroyed after one second, and only when a break
                        // effect prefab is assigned.
                        GameObject breakFxGo = Instantiate(_breakFx, transform.position, Quaternion.identity);
                        Destroy(breakFxGo, 1f);
                    }
                    GameEvent.Cut.Publish(Unit.Default);
                }).AddTo(this);
        }
    }
}

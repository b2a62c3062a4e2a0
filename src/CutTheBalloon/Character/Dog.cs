/*
 * Makes the dog react to the cup-in moment. It starts in the idle face, then on each CupInEvent
 * keyed CupInTime it plays the goal and bow sound effects and gives a medium haptic impact when
 * vibration is enabled and supported. It then switches the face to smile and spawns a paper
 * splash. Character adds nothing to ActorBase. AddTo ties the subscription to the dog, so it ends
 * when the dog is destroyed.
 */
using CutTheBalloon.Audio;
using static CutTheBalloon.Event.GameEvent;
using PrimeFramework.Audio;
using PrimeFramework.Audio.Config;
using PrimeFramework.DI;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Character
{
	public class Character : PrimeFramework.Actor.ActorBase
	{
	}
	
	public class Dog : Character
	{
		[SerializeField] private Animator _faceAnimator;
		[SerializeField] private GameObject _paperSplashPrefab;

		private void Start()
		{
			// Without a face animator the method returns before subscribing, so the dog then
			// ignores cup-in events entirely.
			if (_faceAnimator == null) return;
			
			_faceAnimator.SetTrigger("Idle");
			
			CupInEvent.ReceiveAsObservable
				.Where(a => a.Key == EventEnum.CupInTime)
				.Subscribe(_ =>
				{
					this.GetManager<Sound>().SePlayer.Play(SourceType.Se.Goal, 0f);
					this.GetManager<Sound>().SePlayer.Play(SourceType.Se.Bow, 0.9f);
					if (this.GetManager<SoundSetting>().IsVibrationEnable && TapticPlugin.TapticManager.IsSupport())
					{
						TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
					}
					_faceAnimator.SetTrigger("Smile");
					// The splash appears one unit above the dog, and Destroy with 1f removes it
					// one second later.
					Destroy(Instantiate(_paperSplashPrefab, transform.position + Vector3.up, Quaternion.identity), 1f);
				})
				.AddTo(this);
		}
	}
}

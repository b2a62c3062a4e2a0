/*
 * Cuts ropes touched by the slicer. While enabled it listens to Slicer2D's global check event. For
 * objects tagged rope2D whose CutReceiver allows it, it plays a cut sound, shows an optional
 * effect, publishes RopeCut and tells the receiver to cut.
 */
using PrimeFramework.DI;
using CutTheBalloon.Audio;
using PrimeFramework.Audio;
using CutTheBalloon.Event;
using JetBrains.Annotations;
using UnityEngine;

namespace CutTheBalloon.Rope
{
	/// <summary>
	/// ロープカットのためのクラス
	/// </summary>
	public class RopeCutter : MonoBehaviour
	{
		private 	readonly	Vector3[] 	_trailPositions	= new Vector3[500];
		private 	const	string 		CutTag       		= "rope2D";
		
		public GameObject CutFx;

		private void OnEnable()
		{
			// Subscribing here and removing the handler in OnDisable keeps a disabled or destroyed
			// cutter off the static event.
			Slicer2D.CheckGrobalEvent += CheckRope;
		}

		private void OnDisable()
		{
			Slicer2D.CheckGrobalEvent -= CheckRope;
		}

		/// <summary>
		/// スライス
		/// </summary>
		/// <param Name="target"></param>
		private bool CheckRope(GameObject target)
		{
			// Rope-tagged objects return false after the cut attempt and all others return true;
			// how the result is used is up to Slicer2D.
			if(target.CompareTag(CutTag))
			{
				Cut(target);
				return false;
			}
			return true;
		}

		/// <summary>
		/// スライス
		/// タグ:rope2D対応する
		/// </summary>
		[UsedImplicitly]
		private void Cut(GameObject target)
		{
			var receiver = target.GetComponent<CutReceiver>();
			// Does nothing without a receiver or when CanCut is false; the tag is checked again so
			// that direct calls are guarded too.
			if (receiver == null || !receiver.CanCut || !target.CompareTag(CutTag))
			{
				return;
			}
			this.GetManager<Sound>().SePlayer.Play(SourceType.Se.Cut, 0);
			if (CutFx)
			{
				var fx = Instantiate(CutFx, target.transform.position, Quaternion.identity);
				// The effect instance is removed after one second.
				Destroy(fx, 1);
			}
			// The event is published before the receiver's own Cut runs.
			GameEvent.RopeCut.Publish(target, true);
			target.GetComponent<CutReceiver>()?.Cut();
		}
	}
}

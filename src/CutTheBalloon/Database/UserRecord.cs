/*
 * Keeps UserData in PlayerPrefs as JSON under the key UserRecord, in the same way StageRecord
 * does. Both orb members read and write UserDatabase.Instance.UserRecord rather than this
 * instance's _userData.
 */
using System;
using System.IO;
using PrimeFramework.Semantic;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Database
{
	public class UserRecord : ActiveRecord<UserRecord>
	{
		private const string SaveKey = "UserRecord";
		
		[SerializeField] private readonly UserData _userData = new UserData();
		public UserData UserData => _userData;
		/// <summary>
		/// Polls every 10 ms and drops negative counts and repeats, so subscribers see each change
		/// once.
		/// </summary>
		public IObservable<int> OrbAsObservable => 
			Observable
				.Interval(TimeSpan.FromMilliseconds(10))
				.Select(_ => UserDatabase.Instance.UserRecord.UserData.Orb)
				.Where(orb => 0 <= orb)
				.DistinctUntilChanged();
		
		/// <summary>
		/// The count changes as soon as this is called, before any subscription; with Orb 1, a
		/// value of -1 leaves 0 and CanUseOrb turns false. The count is emitted after the save.
		/// </summary>
		public IObservable<int> OrbUpdateAsObservable(int value)
		{
			UserDatabase.Instance.UserRecord.UserData.Orb += value;
			return SaveAsObservable().Select(_ => UserDatabase.Instance.UserRecord.UserData.Orb);
		}

		protected override IObservable<Unit> Saving(Action<BinaryWriter> action)
		{
			var json = JsonUtility.ToJson(_userData);
			PlayerPrefs.SetString(SaveKey, json);
			PlayerPrefs.Save();
			
			return Observable.Return(Unit.Default);
		}

		protected override IObservable<Unit> Loading(Action<BinaryReader> action)
		{
			if (PlayerPrefs.HasKey(SaveKey))
			{
				var json = PlayerPrefs.GetString(SaveKey);
				// Overwrites in place, keeping the readonly instance; when no key is saved, the
				// default count of one stays.
				JsonUtility.FromJsonOverwrite(json, _userData);
			}

			return Observable.Return(Unit.Default);
		}
	}
}

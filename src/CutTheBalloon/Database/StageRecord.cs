/*
 * Keeps StageData in PlayerPrefs as JSON under the key StageRecord. The update methods change the
 * in-memory data first and then return the base class's SaveAsObservable. Saving ignores the
 * BinaryWriter callback and emits a single Unit.
 */
using System;
using System.IO;
using PrimeFramework.Semantic;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Database
{
	public class StageRecord : ActiveRecord<StageRecord>
	{
		private const string SaveKey = "StageRecord";
		
		[SerializeField] private readonly StageData _stageData = new StageData();
		public StageData StageData => _stageData;
		
		public IObservable<Unit> UpdateSelectedStageAsObservable(Stage stage)
		{
			_stageData.LastSelectedStage = stage;
			return SaveAsObservable();
		}

		public IObservable<Unit> UpdateStageScoreAsObservable(string stagePath, int score)
		{
			_stageData.UpdateScore(stagePath, score);
			return SaveAsObservable();
		}

		protected override IObservable<Unit> Saving(Action<BinaryWriter> action)
		{
			var json = JsonUtility.ToJson(_stageData);
			PlayerPrefs.SetString(SaveKey, json);
			PlayerPrefs.Save();
			
			return Observable.Return(Unit.Default);
		}

		protected override IObservable<Unit> Loading(Action<BinaryReader> action)
		{
			if (PlayerPrefs.HasKey(SaveKey))
			{
				var json = PlayerPrefs.GetString(SaveKey);
				// Overwrites the existing object in place, so the readonly field and any reference
				// taken from StageData stay valid; without a saved key the defaults remain.
				JsonUtility.FromJsonOverwrite(json, _stageData);
			}

			return Observable.Return(Unit.Default);
		}
	}
}

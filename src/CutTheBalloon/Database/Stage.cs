/*
 * Serializable stage data. Stage exposes designer-set fields through read-only properties.
 * StageData remembers the last selected stage and keeps one best score per StagePath in
 * ScoreDatas, sorted by path with string.CompareTo. UpdateScore only ever raises a score: with 3
 * stored, an update with 5 stores 5, while a later update with 2 leaves 5.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CutTheBalloon.Database
{
	[Serializable]
	public class Stage
	{
		[SerializeField] private string _id;
		[SerializeField] private string _text;
		[SerializeField] private int _cutCount;
		[SerializeField] private string _iconPath;
		[SerializeField] private string _stagePath;
		[SerializeField] private bool _isEnable;
		[SerializeField] private bool _isFreeHint;

		public string Id => _id;
		public string Text  => _text;
		public int CutCount => _cutCount;
		public string IconPath => _iconPath;
		public string StagePath => _stagePath;
		public bool IsEnable => _isEnable;
		public bool IsFreeHint => _isFreeHint;
	}

	[Serializable]
	public class StageData
	{
		public Stage LastSelectedStage;
		public List<ScoreData> ScoreDatas;

		public StageData()
		{
			ScoreDatas = new List<ScoreData>();
		}

		/// <summary>
		/// Returns null when the stage has no score entry yet.
		/// </summary>
		public ScoreData FindScore(Stage stage)
		{
			return ScoreDatas.Find(s => s.StagePath == stage.StagePath);
		}

		public ScoreData LastSelectedStageScoreData(Stage stage = null)
		{
			// Uses LastSelectedStage when no stage is passed, so one of the two must be non-null;
			// null is returned when no entry matches.
			return ScoreDatas.Find(s => s.StagePath == (stage ?? LastSelectedStage).StagePath);
		}

		public void UpdateScore(string stagePath, int score)
		{
			var data = ScoreDatas.Find(scoreData => scoreData.StagePath == stagePath);

			if (data == null)
			{
				data = new ScoreData(stagePath, score);
				ScoreDatas.Add(data);
				ScoreDatas.Sort((ScoreData s1, ScoreData s2) => s1.StagePath.CompareTo(s2.StagePath));
			}
			else if (data.Score < score)
			{
				// The entry is taken out and added back after its score changes, and the sort then
				// restores path order.
				ScoreDatas.Remove(data);
				
				data.Score = score;
				ScoreDatas.Add(data);
				ScoreDatas.Sort((ScoreData s1, ScoreData s2) => s1.StagePath.CompareTo(s2.StagePath));
			}
		}
	}

	[Serializable]
	public class ScoreData
	{
		public string StagePath;
		public int Score;

		public ScoreData(string stagePath, int score)
		{
			StagePath = stagePath;
			Score = score;
		}
	}
}

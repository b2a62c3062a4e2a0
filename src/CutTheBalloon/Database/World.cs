/*
 * Serializable world entry from the stage asset: id, text, icon path, enabled flag and its stages,
 * all read-only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CutTheBalloon.Database
{
	[Serializable]
	public class World
	{
		[SerializeField] private string _id;
		[SerializeField] private string _text;
		[SerializeField] private string _iconPath;
		[SerializeField] private bool _isEnable;
		[SerializeField] private List<Stage> _stage;

		public string Id => _id;
		public string Text  => _text;
		public string IconPath => _iconPath;
		public bool IsEnable => _isEnable;
		public List<Stage> Stage => _stage;
	}
}

/*
 * Asset that holds the list of worlds, each carrying its own stages.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CutTheBalloon.Database
{
	public class StageScriptableObject : ScriptableObject
	{
		[SerializeField] private List<World> _world;

		public List<World> World => _world;
	}
}

/*
 * Carries the chosen stage, hint use and star count into a stage scene, and counts plays starting
 * at one.
 */
using CutTheBalloon.Database;
using JetBrains.Annotations;

namespace CutTheBalloon.Scene.Argument
{
	public class StageArgument
	{
		public int PlayCount { get; private set; } = 1;

		public StageArgument(Database.Stage stage, bool useHint, int starCount = 3)
		{
			Stage = stage;
			UseHint = useHint;
			StarCount = starCount;
		}

		[NotNull]
		public Database.Stage Stage { get; }
		public int StarCount { get; }
		public bool UseHint { get; }

		/// <summary>
		/// Each retry adds one, so after two retries PlayCount is 3.
		/// </summary>
		public void IncrementRetry()
		{
			PlayCount++;
		}
	}
}

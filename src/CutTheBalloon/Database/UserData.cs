/*
 * Serializable user state: an orb count that starts at one; orbs can be used only while positive.
 */
using System;

namespace CutTheBalloon.Database
{
	[Serializable]
	public class UserData
	{
		public int Orb;

		public UserData()
		{
			Orb = 1;
		}

		public bool CanUseOrb => 0 < Orb;
	}
}

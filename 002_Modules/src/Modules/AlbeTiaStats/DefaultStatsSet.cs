using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Enum;

namespace Modules.AlbeTiaStats
{
	/// <summary>
	/// Starting value and bounds of each stat of a kind of entity. Shared as an asset, so several
	/// prefabs can point at the same set.
	/// </summary>
	public class DefaultStatsSet : ScriptableObject
	{
		/// <summary>
		/// The value is held between min and max, so a stat meant to be unbounded needs wide
		/// bounds here.
		/// </summary>
		[Serializable]
		public class StatEntry
		{
			public EStat stat;
			public int value;
			public int min;
			public int max;
		}

		[SerializeField]
		private List<StatEntry> stats = new List<StatEntry>();

		public List<StatEntry> Stats { get { return stats; } }
	}
}

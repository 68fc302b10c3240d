using System;
using UnityEngine;
using Core.Enum;

namespace Modules.AlbeTiaStats
{
	/// <summary>
	/// A modifier together with the stat it applies to, as configured on items, statuses and
	/// difficulties.
	/// </summary>
	[Serializable]
	public class StatModifierInfo
	{
		[SerializeField]
		private EStat stat;
		[SerializeField]
		private StatModifier modifier;

		public StatModifierInfo(EStat stat, StatModifier modifier)
		{
			this.stat = stat;
			this.modifier = modifier;
		}

		public EStat Stat { get { return stat; } }
		public StatModifier Modifier { get { return modifier; } }
	}
}

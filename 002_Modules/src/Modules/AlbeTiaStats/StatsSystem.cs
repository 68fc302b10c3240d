using System.Collections.Generic;
using UnityEngine;
using Core.DataTypes;
using Core.Enum;

namespace Modules.AlbeTiaStats
{
	/// <summary>
	/// The stats of one entity, built from its default sets. A stat no set names reads 0 and is
	/// created, with no bounds, the first time it is written or modified. Modifier ids are unique
	/// within this system only.
	/// </summary>
	public class StatsSystem : MonoBehaviour, IStatsSystem
	{
		[SerializeField]
		private List<DefaultStatsSet> defaultStatsSets = new List<DefaultStatsSet>();

		private Dictionary<EStat, Stat> stats = new Dictionary<EStat, Stat>();
		private Dictionary<StatModifierId, EStat> modifierStats = new Dictionary<StatModifierId, EStat>();
		private int idPool = 0;

		/// <summary>
		/// Starts again from the default sets, dropping every modifier and value change.
		/// </summary>
		public void Init()
		{
			stats.Clear();
			modifierStats.Clear();
			foreach (var set in defaultStatsSets)
			{
				AddStatSet(set);
			}
		}

		/// <summary>
		/// A stat already present is replaced by the set's entry, with its modifiers and listeners,
		/// so a later set overrides an earlier one.
		/// </summary>
		public void AddStatSet(DefaultStatsSet set)
		{
			foreach (var entry in set.Stats)
			{
				stats[entry.stat] = new Stat(entry.value, entry.min, entry.max);
			}
		}

		public int GetStatValue(EStat statType)
		{
			Stat stat;
			return stats.TryGetValue(statType, out stat) ? stat.Value : 0;
		}

		public StatInfo GetStatInfo(EStat statType)
		{
			Stat stat;
			return stats.TryGetValue(statType, out stat) ? stat.Info : default(StatInfo);
		}

		public void SetStatValue(EStat statType, int value)
		{
			GetOrCreate(statType).SetValue(value);
		}

		public void AddToStatValue(EStat statType, int value)
		{
			GetOrCreate(statType).AddToValue(value);
		}

		public StatModifierId AddModifier(EStat statType, StatModifier modifier)
		{
			idPool++;
			var id = new StatModifierId(idPool.ToString());
			modifierStats.Add(id, statType);
			GetOrCreate(statType).AddModifier(id, modifier);
			return id;
		}

		/// <summary>
		/// Unknown ids are ignored, so removing twice is harmless.
		/// </summary>
		public void RemoveModifier(StatModifierId id)
		{
			EStat statType;
			if (!modifierStats.TryGetValue(id, out statType))
			{
				return;
			}

			modifierStats.Remove(id);
			stats[statType].RemoveModifier(id);
		}

		public void ApplyRegen()
		{
			foreach (var stat in stats.Values)
			{
				stat.ApplyRegen();
			}
		}

		public void RecalculateStats()
		{
			foreach (var stat in stats.Values)
			{
				stat.Recalculate();
			}
		}

		public void RegisterStatModifiedEvent(EStat statType, Stat.OnStatModified callback)
		{
			GetOrCreate(statType).OnModified += callback;
		}

		public void UnregisterStatModifiedEvent(EStat statType, Stat.OnStatModified callback)
		{
			Stat stat;
			if (stats.TryGetValue(statType, out stat))
			{
				stat.OnModified -= callback;
			}
		}

		private Stat GetOrCreate(EStat statType)
		{
			Stat stat;
			if (!stats.TryGetValue(statType, out stat))
			{
				stat = new Stat(0, int.MinValue, int.MaxValue);
				stats.Add(statType, stat);
			}
			return stat;
		}
	}
}

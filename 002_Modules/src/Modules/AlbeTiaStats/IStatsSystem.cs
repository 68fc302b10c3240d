/*
 * Defines a snapshot of one stat's current and default bounds, and the contract for a system that
 * holds stats per EStat. The system sets or adds to values directly or through removable
 * modifiers, applies regen, recalculates stats, and calls back registered listeners per stat.
 */
using Core.DataTypes;

namespace Modules.AlbeTiaStats
{

	/// <summary>
	/// Each current value, max and min sits beside a default counterpart; being a struct, a
	/// returned StatInfo is a copy and does not follow later changes.
	/// </summary>
	public struct StatInfo
	{
		public int value;
		public int max;
		public int min;
		public int defaultValue;
		public int defaultMax;
		public int defaultMin;
	}


	public interface IStatsSystem
	{
		void AddStatSet(DefaultStatsSet set);

		int GetStatValue(Core.Enum.EStat statType);

		StatInfo GetStatInfo(Core.Enum.EStat statType);

		void SetStatValue(Core.Enum.EStat statType, int value);

		void AddToStatValue(Core.Enum.EStat statType, int value);

		/// <summary>
		/// The returned id is the only thing RemoveModifier takes, so callers must keep it to undo
		/// the modifier.
		/// </summary>
		StatModifierId AddModifier(Core.Enum.EStat statType, StatModifier modifier);

		void RemoveModifier(StatModifierId id);

		void ApplyRegen();

		void RecalculateStats();

		void RegisterStatModifiedEvent(Core.Enum.EStat statType, Stat.OnStatModified callback);

		void UnregisterStatModifiedEvent(Core.Enum.EStat statType, Stat.OnStatModified callback);

		void Init();
	}
}

using System.Collections.Generic;
using UnityEngine;
using Core.DataTypes;

namespace Modules.AlbeTiaStats
{
	/// <summary>
	/// One stat of an entity. Min and max are their defaults with the Min and Max modifiers
	/// applied; the value is the base value with the Value modifiers applied, held between min and
	/// max. Applying modifiers: the flat amounts are added first, then the result is multiplied by
	/// every Multiplier and rounded, e.g. max 20 with +4 and x1.5 gives 36.
	/// </summary>
	public class Stat
	{
		public delegate void OnStatModified(int current, int min, int max);

		/// <summary>
		/// Raised only when the value, min or max actually changed.
		/// </summary>
		public event OnStatModified OnModified;

		private int defaultValue;
		private int defaultMin;
		private int defaultMax;

		/// <summary>
		/// The value before the Value modifiers; damage and healing change this one.
		/// </summary>
		private int baseValue;
		private int value;
		private int min;
		private int max;

		private List<KeyValuePair<StatModifierId, StatModifier>> modifiers = new List<KeyValuePair<StatModifierId, StatModifier>>();

		public Stat(int defaultValue, int defaultMin, int defaultMax)
		{
			this.defaultValue = defaultValue;
			this.defaultMin = defaultMin;
			this.defaultMax = defaultMax;
			baseValue = defaultValue;
			Recalculate();
		}

		public int Value { get { return value; } }

		public StatInfo Info
		{
			get
			{
				return new StatInfo
				{
					value = value,
					min = min,
					max = max,
					defaultValue = defaultValue,
					defaultMin = defaultMin,
					defaultMax = defaultMax
				};
			}
		}

		public void SetValue(int newValue)
		{
			baseValue = Mathf.Clamp(newValue, min, max);
			Recalculate();
		}

		public void AddToValue(int amount)
		{
			SetValue(baseValue + amount);
		}

		public void AddModifier(StatModifierId id, StatModifier modifier)
		{
			modifiers.Add(new KeyValuePair<StatModifierId, StatModifier>(id, modifier));
			Recalculate();
		}

		/// <summary>
		/// Does nothing when this stat holds no modifier with that id.
		/// </summary>
		public void RemoveModifier(StatModifierId id)
		{
			int index = modifiers.FindIndex(m => m.Key == id);
			if (index < 0)
			{
				return;
			}

			modifiers.RemoveAt(index);
			Recalculate();
		}

		/// <summary>
		/// Adds every regen modifier to the value: a flat one its amount, a Multiplier one that
		/// fraction of max, e.g. 0.1 of max 30 gives 3.
		/// </summary>
		public void ApplyRegen()
		{
			int regen = 0;
			foreach (var modifier in modifiers)
			{
				if (!modifier.Value.IsRegen)
				{
					continue;
				}

				regen += modifier.Value.Type == StatModifier.EModifierType.Multiplier
					? Mathf.RoundToInt(max * modifier.Value.ModifierValue)
					: Mathf.RoundToInt(modifier.Value.ModifierValue);
			}

			if (regen != 0)
			{
				AddToValue(regen);
			}
		}

		public void Recalculate()
		{
			int oldValue = value;
			int oldMin = min;
			int oldMax = max;

			min = Apply(defaultMin, StatModifier.EModifierTarget.Min);
			max = Apply(defaultMax, StatModifier.EModifierTarget.Max);
			baseValue = Mathf.Clamp(baseValue, min, max);
			value = Mathf.Clamp(Apply(baseValue, StatModifier.EModifierTarget.Value), min, max);

			if ((oldValue != value || oldMin != min || oldMax != max) && OnModified != null)
			{
				OnModified(value, min, max);
			}
		}

		private int Apply(int start, StatModifier.EModifierTarget target)
		{
			float flat = 0f;
			float multiplier = 1f;
			bool any = false;
			// Non-stackable modifiers count once per id, the first one added.
			var counted = new List<GenericId>();

			foreach (var entry in modifiers)
			{
				StatModifier modifier = entry.Value;
				if (modifier.IsRegen || modifier.Target != target)
				{
					continue;
				}

				if (!modifier.Stackable)
				{
					if (counted.Contains(modifier.Id))
					{
						continue;
					}
					counted.Add(modifier.Id);
				}

				any = true;
				if (modifier.Type == StatModifier.EModifierType.Multiplier)
				{
					multiplier *= modifier.ModifierValue;
				}
				else
				{
					flat += modifier.ModifierValue;
				}
			}

			return any ? Mathf.RoundToInt((start + flat) * multiplier) : start;
		}
	}
}

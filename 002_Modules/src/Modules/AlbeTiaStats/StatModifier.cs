using System;
using UnityEngine;
using Core.DataTypes;

namespace Modules.AlbeTiaStats
{
	/// <summary>
	/// One change to a stat's value, min or max: a flat amount added, or a factor it is multiplied
	/// by (1.2 means +20%). A regen modifier changes no bound; ApplyRegen adds it to the value
	/// instead, once per call.
	/// </summary>
	[Serializable]
	public class StatModifier
	{
		public enum EModifierType
		{
			Flat,
			Multiplier
		}

		public enum EModifierTarget
		{
			Value,
			Min,
			Max
		}

		[SerializeField]
		private GenericId id;
		[SerializeField]
		private float modifierValue;
		[SerializeField]
		private bool stackable;
		[SerializeField]
		private bool isRegen;
		[SerializeField]
		private EModifierType type;
		[SerializeField]
		private EModifierTarget target;

		public StatModifier(GenericId id, float value, bool stackable, bool isRegen, EModifierType type, EModifierTarget target)
		{
			this.id = id;
			this.modifierValue = value;
			this.stackable = stackable;
			this.isRegen = isRegen;
			this.type = type;
			this.target = target;
		}

		/// <summary>
		/// Modifiers sharing an id where one is not stackable count only once on a stat.
		/// </summary>
		public GenericId Id { get { return id; } }
		public float ModifierValue { get { return modifierValue; } }
		public bool Stackable { get { return stackable; } }
		public bool IsRegen { get { return isRegen; } }
		public EModifierType Type { get { return type; } }
		public EModifierTarget Target { get { return target; } }

		/// <summary>
		/// Changes this instance, so a stat it is already applied to sees the new value only at
		/// its next recalculation.
		/// </summary>
		public void AddToModifierValue(int value)
		{
			modifierValue += value;
		}
	}
}

/*
 * Adds one stat modifier to the owner after raising it by the damage bonus stat that matches
 * bonusType. That stat is read from the owner or from the status source, depending on
 * effectSource.
 */
using Core;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using Modules.AlbeTiaStats;
using Modules.Entity;
using Core.Enum;

namespace Modules.AlbeTiaStatus
{
	public class ModifierStatusWithBonusEffect : BaseStatusEffect
	{
		[SerializeField]
		private CompositeStatus.EEffectSource effectSource = CompositeStatus.EEffectSource.Owner;
		[SerializeField]
		private StatModifierInfo modifiers;
		[SerializeField]
		private EPowerType bonusType = EPowerType.AtWill;

		StatModifierId modifierId;
		private IEntity owner;
		private ICompositeStatus status;

		public ModifierStatusWithBonusEffect()
		{
		}

		public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
		{
			this.status = status;
			this.owner = owner;
			// The bonus is folded into the serialized modifier before it is added; Dispose later
			// removes it by the stored id.
			modifiers.Modifier.AddToModifierValue(GetBonus());
			modifierId = owner.AddModifier(modifiers.Stat, modifiers.Modifier);
		}

		private int GetBonus()
		{
			// For example, bonusType Daily with a source whose DamageBonusDaily is 3 returns 3.
			// Power types other than AtWill, Utility and Daily give 0.
			var source = effectSource == CompositeStatus.EEffectSource.Owner ? owner : status.Source;
			switch (bonusType)
			{
			    case EPowerType.AtWill:
				    return source.GetStat(EStat.DamageBonusAtWill);
			    case EPowerType.Utility:
				    return source.GetStat(EStat.DamageBonusUtility);
			    case EPowerType.Daily:
				    return source.GetStat(EStat.DamageBonusDaily);
				default:
					return 0;
			}
		}

		public override void Dispose()
        {
            owner.RemoveModifier(modifierId);
        }
    }
}

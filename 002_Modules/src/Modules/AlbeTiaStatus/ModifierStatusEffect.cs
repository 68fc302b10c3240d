/*
 * Init adds each configured stat modifier to the owner and keeps the ids it returns; Dispose
 * removes exactly those ids, so the modifiers last as long as the effect.
 */
using Core;
using Core.DataTypes;
using Core.Interface;
using System.Collections.Generic;
using UnityEngine;
using Modules.AlbeTiaStats;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    ///     <para>Applies the configured stat modifiers to the owner while the status lasts.</para>
    /// </summary>
    public class ModifierStatusEffect : BaseStatusEffect
    {
        [SerializeField]
        private List<StatModifierInfo> modifiers;

        IEntity owner;
        /// <summary>
        /// Ids returned by AddModifier, in the order they were added. An empty modifiers list means
        /// nothing is added or removed.
        /// </summary>
        List<StatModifierId> modifierIds = new List<StatModifierId>();

        public ModifierStatusEffect()
        {
        }

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.owner = owner;
            foreach (var modifier in modifiers)
            {
                modifierIds.Add(owner.AddModifier(modifier.Stat, modifier.Modifier));
            }
        }

        public override void Dispose()
        {
            foreach (var modifier in modifierIds)
            {
                owner.RemoveModifier(modifier);
            }
        }
    }
}

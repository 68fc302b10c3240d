/*
 * Recharges one configured attack spell on the source or target, but only when that entity is a
 * living BaseHero; any other entity, or null, leaves nothing done before the effect finishes after
 * one frame.
 */
using Core.Interface;
using Modules.AttackSpell;
using Modules.Character;
using UnityEngine;
using System.Collections;
using Core.Enum;
using System.Collections.Generic;
using Modules.Inventory;
using Modules.GamePhases;

namespace Modules.Effect
{
    public class RechargePower : BaseEffect
    {
        [SerializeField] EBaseEffectTarget entity;
        [SerializeField][IdFromDatabase(typeof(Core.DataTypes.AttackSpellId))] Core.DataTypes.AttackSpellId attackSpellId;

        #region Base Effect
        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            IEntity target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
            // The as cast gives null for non-heroes, which the check below treats like a missing
            // entity.
            BaseHero hero = target as BaseHero;
            if (hero != null && !hero.IsDead()) {
                hero.RechargePower(attackSpellId);
            }                                    
            yield return null;
        }
        #endregion
    }
}

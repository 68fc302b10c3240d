/*
 * Attack spell contract plus its two event delegates, the completion one also carrying the
 * List<HitResults> of a use. A spell is bound to its owner with Init, exposes its id, cost check,
 * target side, power types and display texts, and is run through UseAttackSpell as an IEnumerator
 * the caller steps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Effect;
using UnityEngine;

namespace Modules.AttackSpell
{

    public delegate void AttackSpellEvent(object sender);
    public delegate void AttackSpellCompleteEvent(object sender, List<HitResults> hitResults);
    public interface IBaseAttackSpell
    {
        AttackSpellId Id { get; }

        int LogicOccurences { get; }

        bool RepeatAnimation { get; }

        /// <summary>
        /// Base, miss, hit and crit effects are separate ReadOnlyCollection lists, so callers
        /// cannot add or remove effects through them.
        /// </summary>
        ReadOnlyCollection<BaseEffect> BaseEffects { get; }

        ReadOnlyCollection<BaseEffect> MissEffects { get; }

        ReadOnlyCollection<BaseEffect> HitEffects { get; }

        ReadOnlyCollection<BaseEffect> CritEffects { get; }

        IEntity Source { get; }

        ReadOnlyCollection<IEntity> Targets { get; }

        EEntitySide TargetSide { get; }

        EPowerType PowerType { get; }

        EPowerSubType PowerSubType { get; }

        IconId Icon { get; }

        string Title { get; }

        string Description { get; }

        string TargetDescription { get; }

        string SpecialEffectDescription { get; }

        bool ExcludeSelf { get; }

        /// <summary>
        /// squareId defaults to null, so callers without a target square may omit it.
        /// </summary>
        IEnumerator UseAttackSpell(IEntity source, List<IEntity> targets, SquareId squareId = null);

        void Init(IEntity owner);      

        bool HasEffect(System.Type effectType);

        bool CanPayCost();

        void ValidateTargets(IEntity source, List<IEntity> targets);
    }
}

/*
 * Effect that damages every living monster and villain around a chosen centre entity. The centre
 * is the effect's source or target, and its square is the pathfinding origin. The board module
 * returns the targets between minRange and maxRange, and each qualifying entity takes the same
 * damage, scaled by the effect source's damage multiplier stat.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using UnityEngine;


namespace Modules.Effect
{
    public class ApplyAreaDamage : BaseEffect
    {
        [SerializeField, BitMask(typeof(EAttackTags))]
        private EAttackTags attackTags;
        [SerializeField]
        private EBaseEffectTarget entity;
        [SerializeField]
        private PathfindingRange minRange;
        [SerializeField]
        private PathfindingRange maxRange;
        [SerializeField]
        private int damage;
        [SerializeField]
        private int modifierMultiplier;

        private IBoardModule boardModule;
        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            // The chosen entity is both the centre of the area and excluded from the damage below.
            var target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
            boardModule = GameEngine.Module<IBoardModule>();

            SquareId sourceSquareId = boardModule.GetSquareIdFromEntity(target);
            TargetValidation alignementTV = new TargetValidation(EEntitySide.Ally);

            PathfindingTargetArgs pta = new PathfindingTargetArgs()
            {
                source = target,
                origin = sourceSquareId,
                targetMinRange = minRange,
                targetMaxRange = maxRange,
                targetValidations = new List<TargetValidation>()
                {
                    alignementTV
                }
            };

            var pTargets = boardModule.GetTargetsInRange(pta, true, true);

            foreach (var pTarget in pTargets)
            {
                //do not let the source get affected by the range incantation is cast
                if (pTarget.Entity.IsDead() || pTarget.Entity == target)
                    continue;

                //Only monster or Villain are affected. Mercenary should not be affected once hire
                if (pTarget.Entity.Type == EEntityType.Monster || pTarget.Entity.Type == EEntityType.Villain)
                {
                    // Damage is worked out from args.Source, not from the centre entity, so the
                    // caster's multiplier applies.
                    pTarget.Entity.ReceiveDamage(GetModifiedDamage(args.Source, args.DamageModifier), args.RollResult, args.Source, attackTags);
                }
            }

            yield return null;
        }

        /// <summary>
        /// Adds the modifier bonus times modifierMultiplier to the base damage, then scales the sum
        /// by the DamageMultiplier stat read as a percentage: damage 4, bonus 2, multiplier 3 and
        /// stat 110 give (4+6)*1.1 = 11.
        /// </summary>
        public int GetModifiedDamage(IEntity source, int modifierBonus)
        {
            return Mathf.RoundToInt((damage + (modifierBonus * modifierMultiplier)) * (source.GetStat(EStat.DamageMultiplier) / 100.0f));
        }
    }
}

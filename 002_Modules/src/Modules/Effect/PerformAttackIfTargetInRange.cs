/*
 * Chains an attack spell to a new target after each hit that is not a miss. Conditions supply
 * candidate targets, targets already struck in the current chain are dropped, and the first
 * remaining one is attacked. A static list shared by every instance records who has been hit. It
 * is cleared when a roll misses or when no unhit candidate is left, which ends the chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Enum;
using Core.Interface;
using Modules.Behaviours.Conditions;
using UnityEngine;

namespace Modules.Effect
{
    public class PerformAttackIfTargetInRange : BaseEffect
    {
		static List<IEntity> alreadyAttacked = new List<IEntity> ();

        [SerializeField] Core.DataTypes.AttackSpellId attackSpellId;
        [SerializeField] List<BaseBehaviourCondition> conditions;
        [SerializeField] bool lookAtTarget = true;

        #region Base Effect
        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
			if (args.RollResult.hitResult == EHitResult.Miss) {
				alreadyAttacked.Clear ();
				yield break;
			}
            IEntity source = args.Source;
			if (!alreadyAttacked.Contains (args.Target)) {
				alreadyAttacked.Add (args.Target);
			}
            // Starts empty and is filled by the conditions; a failing condition stops the effect
            // without clearing the shared list.
            List<IEntity> targets = new List<IEntity>();
            foreach(var condition in conditions)
            {
                if(!condition.ValidateCondition(source, targets))
                {
                    yield break;
                }
            }

			foreach (var alreadyHit in alreadyAttacked) {
				if (targets.Contains (alreadyHit)) {
					targets.Remove (alreadyHit);
				}
			}

			if (targets.Count <= 0) {
				alreadyAttacked.Clear ();
			} else if (source != null && !source.IsDead ()) {
				alreadyAttacked.Add (targets[0]);
				if (lookAtTarget) {
					source.SetLookAtTarget (targets[0].Position);
				}
				var attackSpellRequest = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest(attackSpellId);
				yield return attackSpellRequest;
				yield return attackSpellRequest.attackSpell.UseAttackSpell(source, new List<IEntity>(){targets[0]}, null);
			}
            yield return null;
        }
        #endregion
    }
}

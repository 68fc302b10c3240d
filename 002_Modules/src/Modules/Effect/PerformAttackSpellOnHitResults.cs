/*
 * Counts hit results across calls in a static list shared by every instance. Once exactly
 * numberOfSuccessfulHits results are gathered, it casts the configured attack spell on the current
 * target if none of them was a miss, then starts counting again.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using UnityEngine;

namespace Modules.Effect
{
    public class PerformAttackSpellOnHitResults : BaseEffect
    {
        static List<EHitResult> results = new List<EHitResult> ();

        [SerializeField][IdFromDatabase(typeof(Core.DataTypes.AttackSpellId))] Core.DataTypes.AttackSpellId attackSpellId;
        [SerializeField] int numberOfSuccessfulHits;
        [SerializeField] bool lookAtTarget = true;

        #region Base Effect
        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {         
            IEntity source = args.Source;
            bool triggerEffect = true;
            results.Add(args.RollResult.hitResult);

            // Equality is tested after adding. With a setting of 3, the results Hit, Hit, Miss
            // cast nothing and clear the list, while Hit, Hit, Hit cast on the third call's
            // target. A setting of 0 or below never matches.
            if (results.Count == numberOfSuccessfulHits) {
                foreach (var attack in results) {
                    if (attack == EHitResult.Miss) {
                        triggerEffect = false;
                        break;
                    }
                }

                if (triggerEffect && source != null && !source.IsDead ()) {
                    if (lookAtTarget) {
                        source.SetLookAtTarget (args.Target.Position);
                    }
                    var attackSpellRequest = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest(attackSpellId);
                    yield return attackSpellRequest;
                    yield return attackSpellRequest.attackSpell.UseAttackSpell(source, new List<IEntity>(){args.Target}, null);
                }
                results.Clear ();
            }
            yield return null;
        }
        #endregion
    }
}

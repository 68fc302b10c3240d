/*
 * Casts the attack spell chosen by attackSpellId from the source onto the given targets,
 * optionally turning the source toward the first target first. The spell request is yielded before
 * its spell is used, and the coroutine then waits for the spell to finish.
 */
using Modules.AttackSpell;
using UnityEngine;
using Core.Interface;
using System.Collections.Generic;
using System;
using System.Collections;
using Core.DataTypes;
using Modules.Entity;

namespace Modules.Actions
{
    public class PerformAttackSpell : BaseBehaviour
    {
        [IdFromDatabase(typeof(AttackSpellId))]
        [SerializeField]
        AttackSpellId attackSpellId;

        [SerializeField]
        bool lookAtTarget = true;

        public AttackSpellId SpellId { get { return attackSpellId; } }

        public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
        {
            if (source != null)
            {
                // Because || short-circuits, the cast to BaseEntity is evaluated only for a dead
                // source; a dead source that is not a BaseEntity would make the cast throw.
                if (!source.IsDead() || ((BaseEntity)source).CanCastWhenDead)
                {
                    if (lookAtTarget && availableTargets.Count > 0)
                    {
                        source.SetLookAtTarget( availableTargets[0].Position );
                    }

                    IAttackSpellRequest playSpellRequest = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest(attackSpellId);
                    yield return playSpellRequest;
                    yield return playSpellRequest.attackSpell.UseAttackSpell(source, availableTargets);
                }
            }

            yield return null;
        }
    }
}

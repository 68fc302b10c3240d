/*
 * Plays one spell card picked at random from a serialized list, first firing a random animation
 * trigger on the source when any are configured. SpellCardWrapper holds each database id so the
 * list can be serialized. The chosen card's request is yielded, given the source, played and then
 * disposed.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Core.DataTypes;
using Modules.SpellCard;
using Core.Interface;
using System.Linq;

namespace Modules.Actions
{
    [Serializable]
    public class SpellCardWrapper
    {
        [SerializeField, IdFromDatabase(typeof(SpellCardId))]
        SpellCardId spellId;

        public SpellCardId SpellId { get { return spellId; } }
    }

    public class PerformRandomSpellCard : BaseBehaviour
    {
        [SerializeField]
        List<SpellCardWrapper>              attackSpellIds;
        [SerializeField]
        List<string>                        randomAnimationTriggerToChooseFrom;

        public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
        {
            if (source != null && !source.IsDead())
            {
                if (randomAnimationTriggerToChooseFrom.Count > 0)
                {
                    // Random.Range with int bounds excludes the maximum, so any index from 0 to
                    // Count - 1 can be picked.
                    source.SetAnimatorTrigger(randomAnimationTriggerToChooseFrom[UnityEngine.Random.Range(0, randomAnimationTriggerToChooseFrom.Count)]);
                }

                // attackSpellIds needs at least one entry: with none, Range(0, 0) returns 0 and
                // the index throws.
                var entry = attackSpellIds[UnityEngine.Random.Range(0, attackSpellIds.Count)];
                ISpellCardRequest spellRequest = GameEngine.Module<IDatabasesHolder>().GetSpellCardRequest(entry.SpellId);
                yield return spellRequest;
                spellRequest.spellCard.Source = source;

                yield return spellRequest.spellCard.PlaySpell();
                // Disposed only after PlaySpell has completed.
                spellRequest.Dispose();
            }
        }
    }
}

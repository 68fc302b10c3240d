/*
 * Effect that grants extra action tokens: it adds the serialized amount of the serialized token
 * type to the game phase that is current when the effect runs.
 */
using System.Collections;
using System.Collections.Generic;
using Modules.GamePhases;
using UnityEngine;

namespace Modules.Effect
{
    public class AddActions : BaseEffect
    {
        [SerializeField]
        private EBaseEffectTarget entity;

        [SerializeField]
        private int amount;

        [SerializeField]
        private ActionTokenType type;


        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            var phase = GameEngine.Module<IGamePhasesModule>().CurrentPhase;
            phase.AddActions(amount, type);

            yield return null;
        }
    }
}

/*
 * Adds a fixed adrenaline amount to the game session each time it runs, then ends without waiting
 * a frame.
 */
namespace Modules.Effect
{
    using Core.Interface;
    using Modules.Adrenaline;
    using System.Collections;
    using UnityEngine;

    public class ModifyAdrenalineQuantity : BaseEffect
    {
        [SerializeField]
        private int quantityModified;

        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            IGameSessionModule gameSession = GameEngine.Module<IGameSessionModule>();
            // The amount goes to the session module as configured, sign included.
            gameSession.AddAdrenaline(quantityModified);
            yield break;
        }
    }
}

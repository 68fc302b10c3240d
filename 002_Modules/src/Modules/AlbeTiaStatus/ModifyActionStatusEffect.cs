using System.Collections;
using Core.Interface;
using Modules.GamePhases;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// Changes hero-phase action tokens each time the owner activates; outside a hero phase nothing
    /// happens, not even stack consumption.
    /// </summary>
    public class ModifyActionStatusEffect : BaseStatusEffect
    {
        [UnityEngine.SerializeField]
        private ActionTokenType tokenType;

        [UnityEngine.SerializeField]
        private int quantity;

        [UnityEngine.SerializeField]
        private bool consummeStack;

        private ICompositeStatus status;

        public override void Init(Core.DataTypes.StatusId id, Core.Interface.IEntity owner, ICompositeStatus status)
        {
            this.status = status;
        }

        public override IEnumerator OnOwnerActivation()
        {
            IPhase phase = GameEngine.Module<IGamePhasesModule>().CurrentPhase;
            if (phase is HeroPhase == false)
            {
                yield break;
            }
            var heroPhase = (HeroPhase)phase;

            if (quantity > 0)
            {
                heroPhase.AddActions(quantity, tokenType);
            }
            else
            {
                // Zero or negative quantity removes tokens using the magnitude, e.g. -1 becomes 1.
                heroPhase.RemoveOneActionTokenOfType(new[] { tokenType }, -quantity);
            }

            // The stack is consumed only after tokens were changed.
            if (consummeStack)
            {
                status.ModifyStack(-1);
            }
        }

        public override void Dispose() { }
    }
}

using Core.DataTypes;
using Core.Interface;
using Modules.GamePhases;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// Makes the owner skip turns, spending one stack per skipped turn, for owners that pass the
    /// type validation.
    /// </summary>
    public class SkipTurnStatusEffect : BaseStatusEffect
    {
        [UnityEngine.SerializeField]
        private System.Collections.Generic.List<Modules.Board.TargetValidation> typeValidation;

        private IEntity owner;

        private ICompositeStatus status;

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.owner = owner;
            this.status = status;
            if (this.typeValidation.ValidateAny(owner, Core.Enum.EEntitySide.Neutral))
            {
                // If the owner is already acting, its turn is ended at once and the duration gets
                // 1 extra, covering the turn that was cut short.
                this.CheckIfOwnerIsActivated();
                owner.OnSkipTurnRequest += this.SkipTurn;
            }
        }

        private void CheckIfOwnerIsActivated()
        {
            IGamePhasesModule gamePhaseModule = GameEngine.Module<IGamePhasesModule>();
            IPhase phase = gamePhaseModule.CurrentPhase;
            if (phase is HeroPhase == false)
            {
                return;
            }
            var heroPhase = (HeroPhase)phase;

            if (gamePhaseModule.CurrentHero == this.owner)
            {
                this.status.ModifyDuration(1);
                heroPhase.OnEndTurnClick();

            }

        }

        /// <summary>
        /// Always accepts the skip request and spends one stack.
        /// </summary>
        private bool SkipTurn()
        {
            this.status.ModifyStack(-1);
            return true;
        }

        /// <summary>
        /// Unsubscribes even when Init never subscribed; removing a handler that was never added
        /// changes nothing.
        /// </summary>
        public override void Dispose() => this.owner.OnSkipTurnRequest -= this.SkipTurn;

    }
}

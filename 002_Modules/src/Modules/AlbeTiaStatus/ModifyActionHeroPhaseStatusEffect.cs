using System;
using System.Collections;
using UnityEngine;
using Modules.Character;
using Modules.GamePhases;
using Core.DataTypes;
using Core.Enum;
using Modules.Vfx;
using Core.Interface;
using Modules.AlbeTiaStats;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// Adds or removes hero-phase action tokens for the owner, either on the owner's activation or
    /// right at Init when it is already the owner's hero phase.
    /// </summary>
    public class ModifyActionHeroPhaseStatusEffect : BaseStatusEffect
    {
        /// <summary>
        /// Raised only when tokens are gained, with the owner, the status title term and the
        /// quantity.
        /// </summary>
        public static Action<Core.Interface.IEntity, string, int> OnActionHeroPhaseGain = delegate { };

        [UnityEngine.SerializeField]
        private Modules.GamePhases.ActionTokenType tokenType;

        [UnityEngine.SerializeField]
        private int quantity;

        [UnityEngine.SerializeField]
        private bool consummeStack;

        [UnityEngine.SerializeField]
        private bool giveImmediatlyAtHeroPhase;

        private ICompositeStatus status;
        private Core.Interface.IEntity owner;
        private bool disposed = false;
        private IGamePhasesModule gamePhasesModule;

        /// <summary>
        /// The phase-end handler is registered before the early return, so stack consumption still
        /// runs when Init happens outside a hero phase.
        /// </summary>
        public override void Init(Core.DataTypes.StatusId id, Core.Interface.IEntity owner, ICompositeStatus status)
        {
            this.status = status;
            this.owner = owner;
            gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
            gamePhasesModule.OnPhaseEnd += OnPhaseEnd;
            if (giveImmediatlyAtHeroPhase)
            {
                // Immediate grant applies only inside a hero phase and only when the owner is the
                // current hero.
                if (GameEngine.Module<IGamePhasesModule>().CurrentPhase is HeroPhase == false)
                {
                    return;
                }

                if (GameEngine.Module<IGamePhasesModule>().CurrentHero == owner)
                {
                    TryToModifyAction();
                }
            }
        }

        /// <summary>
        /// Consumes a stack only at the end of a hero phase whose current hero is this owner.
        /// </summary>
        private void OnPhaseEnd(IPhase obj)
        {
            if (obj is HeroPhase == false)
            {
                return;
            }

            if (gamePhasesModule.CurrentHero != owner)
            {
                return;
            }

            ConsumeStack();
        }

        private void ConsumeStack()
        {
            if (consummeStack)
            {
                status.ModifyStack(-1);
            }
        }

        /// <summary>
        /// A stack of zero or less grants nothing; ModifyStack(0) is called with no change before
        /// leaving.
        /// </summary>
        public override IEnumerator OnOwnerActivation()
        {
            if (status.Stack <= 0)
            {
                status.ModifyStack(0);
                yield break;
            }

            if (TryToModifyAction() == false)
            {
                yield break;
            }

        }

        /// <summary>
        /// Returns false outside a hero phase so nothing is added or removed. A positive quantity
        /// adds tokens; zero or a negative quantity removes tokens, passing the magnitude, e.g. -2
        /// becomes 2.
        /// </summary>
        private bool TryToModifyAction()
        {
            IPhase phase = GameEngine.Module<IGamePhasesModule>().CurrentPhase;
            if (phase is HeroPhase == false)
            {
                return false;
            }
            var heroPhase = (HeroPhase)phase;

            if (quantity > 0)
            {
                heroPhase.AddActions(quantity, tokenType);
                // The status is cast to BaseStatus to read its data, so it must be one.
                var attackName = ((BaseStatus)status).Data.TitleId;
                if (((BaseStatus)status).Data.HideStatus is true)
                {
                    owner.ShowFloatingText(I2.Loc.LocalizationManager.GetTermTranslation(attackName), FloatingTextItem.FloatingTextType.GoodStatus);
                }

                if (OnActionHeroPhaseGain != null)
                {
                    OnActionHeroPhaseGain.Invoke(owner, attackName, quantity);
                }
            }
            else
            {
                heroPhase.RemoveOneActionTokenOfType(new[] { tokenType }, -quantity);
            }

            return true;
        }

        /// <summary>
        /// Guarded so a second call, such as from OnDestroy after an explicit Dispose, does not
        /// unsubscribe a null module.
        /// </summary>
        public override void Dispose()
        {
            if (disposed)
            {
                return;
            }

            gamePhasesModule.OnPhaseEnd -= OnPhaseEnd;
            gamePhasesModule = null;
            disposed = true;
        }

        private void OnDestroy() => this.Dispose();
    }
}

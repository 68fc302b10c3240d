/*
 * Base class for game phases: it keeps the phases module, tracks whether the phase is active and
 * gives every input and phase hook an empty default, so subclasses override only what they handle.
 * EnterPhase and ExitPhase set the active flag and then yield one null, which waits one frame when
 * run as a Unity coroutine; the subclasses shown yield these base routines first.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using Core.Enum;

namespace Modules.GamePhases
{
    public abstract class Phase : IPhase
    {
        protected IGamePhasesModule gamePhasesModule;

        protected bool active;
        
        public Phase(IGamePhasesModule gamePhasesModule)
        {
            this.gamePhasesModule = gamePhasesModule;
        }

        /// <summary>
        /// Forwarded to the module, so every phase reads the same flags.
        /// </summary>
        public bool HeroCanMove => gamePhasesModule.HeroCanMove;

        public bool HeroCanDoAction => gamePhasesModule.HeroCanDoAction;

        public virtual IEnumerator EnterPhase()
        {
            active = true;
            yield return null;
        }

        public virtual IEnumerator ExitPhase()
        {
            active = false;
            yield return null;
        }

        /// <summary>
        /// By default this only waits one step.
        /// </summary>
        public virtual IEnumerator ForceCancelPhase()
        {
            yield return null;
        }

        public virtual void InvalidSquareClick() { }

        public virtual void SquareClick(SquareId squareId) { }

        public virtual void AddBosses(List<IEntity> bosses) { }

        public virtual void AddMonsters(List<IEntity> monsters) { }

        public virtual void OnDefaultPowerClick() { }

        public virtual void CancelActionSpell() { }

        public virtual void OnSquareSelected(Core.DataTypes.SquareId squareId, bool update = false) { }

        public virtual void OnEndTurnClick() { }

        public virtual void AddActions(int amount, ActionTokenType type) { }

        public virtual void OnPowerClick(AttackSpellId spellId) { }
        public virtual void OnItemClick(ItemId itemId) { }
    }
}

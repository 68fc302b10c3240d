/*
 * Defines the base of all board effects and the arguments passed to them. BaseEffect is a Unity
 * component whose subclasses implement PerformEffect as a coroutine that callers run to
 * completion. BaseEffectArgs bundles who triggered the effect, what it aims at, a damage modifier
 * and the dice roll, all fixed at construction.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Character;
using static DiceRoller;
using UnityEngine;

namespace Modules.Effect
{
    public abstract class BaseEffect : MonoBehaviour, IBaseEffect
    {
        public StartResultEvent OnStartResult;

        public abstract IEnumerator PerformEffect(BaseEffectArgs args = null);
    }

    public class BaseEffectArgs
    {
        protected readonly IEntity source;
        protected readonly IEntity target;
        protected readonly TileId tileTarget;
        protected readonly SquareId squareTarget;
        protected readonly int damageModifier;
        protected readonly DiceRollResult rollResult;

        /// <summary>
        /// Args aimed at an entity; the square is optional and the tile target is left unset.
        /// </summary>
        public BaseEffectArgs(IEntity source, IEntity target, int damageModifier, DiceRollResult rollResult, SquareId targetSquareId = null)
        {
            this.source = source;
            this.target = target;
            this.damageModifier = damageModifier;
            this.rollResult = rollResult;
            squareTarget = targetSquareId;
        }

        /// <summary>
        /// Args aimed at a tile; Target and SquareTarget stay null, so effects that read Target get
        /// null here.
        /// </summary>
        public BaseEffectArgs(IEntity source, TileId target, int damageModifier, DiceRollResult rollResult)
        {
            this.source = source;
            this.tileTarget = target;
            this.damageModifier = damageModifier;
            this.rollResult = rollResult;
        }

        /// <summary>
        /// Args aimed at a square; Target is null, which ApplyDamage, for one, treats as nothing to
        /// hit.
        /// </summary>
        public BaseEffectArgs(IEntity source, SquareId target, int damageModifier, DiceRollResult rollResult)
        {
            this.source = source;
            this.squareTarget = target;
            this.damageModifier = damageModifier;
            this.rollResult = rollResult;
        }

        public IEntity Source { get { return source; } }
        public IEntity Target { get { return target; } }
        protected TileId TileTarget { get { return tileTarget; } }
        public SquareId SquareTarget { get { return squareTarget; } }
        public int DamageModifier { get { return damageModifier; } }
        public DiceRollResult RollResult { get { return rollResult; } }
    }
}

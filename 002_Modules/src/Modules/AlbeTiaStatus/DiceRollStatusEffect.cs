/*
 * Gives the owner advantage or disadvantage on rolls. It hooks the owner's OnDiceRolled, rolls
 * additionalRollCount extra times, and returns the highest or lowest of all results, spending one
 * stack for each roll it handles.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.AlbeTiaStatus
{
    public class DiceRollStatusEffect : BaseStatusEffect
    {
        [SerializeField]
        private int additionalRollCount = 1;

        [SerializeField]
        private ERollModifier rollModifier = ERollModifier.GetMinimum;

		private IEntity owner;
        private ICompositeStatus status;
        
        public DiceRollStatusEffect()
        {
        }

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
			this.status = status;
            this.owner = owner;
            owner.Dice.OnDiceRolled += OnDiceRoll;
		}

        public int OnDiceRoll(int result, DiceRoller roller)
        {
            // For example, with one extra roll and GetMinimum, a base of 14 and an extra roll of 6
            // give 6, while GetMaximum would give 14. With zero extra rolls, the base result comes
            // back unchanged.
            var result_list = new List<int>(additionalRollCount + 1) { result };
            for (int i = 0; i < additionalRollCount; i++)
            {
                result_list.Add(roller.Roll(false));
            }
            int reroll = rollModifier == ERollModifier.GetMaximum ? result_list.Max() : result_list.Min();
            Debug.Log("DiceRollStatus: base(" + result+") => newResult(" + reroll + ")");
            // A stack is spent on every roll this handler processes, even when the result stays
            // the same.
            status.ModifyStack(-1);
            return reroll;
        }

		public override void Dispose()
        {
            owner.Dice.OnDiceRolled -= OnDiceRoll;
        }

        private enum ERollModifier { GetMinimum, GetMaximum}
    }
}

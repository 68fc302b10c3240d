/*
 * Lets a status wear off by dice: on each owner activation the owner rolls, and one stack is
 * removed when the roll reaches dispellTreshold.
 */
using System;
using System.Collections;
using Core;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;


namespace Modules.AlbeTiaStatus
{
	public class DiceDispellStatusEffect : BaseStatusEffect
    {
        [SerializeField,Range(0,20)]        
        private int dispellTreshold;

		private IEntity owner;
		private ICompositeStatus status;

        public DiceDispellStatusEffect()
        {
        }

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
			this.status = status;
			this.owner = owner;
		}

		public override IEnumerator OnOwnerActivation()
		{
			var result = owner.Dice.Roll(true);
			// For example, with a threshold of 15, a roll of 15 or 17 removes a stack and a roll
			// of 9 does not.
			if (result >= dispellTreshold)
			{
				status.ModifyStack(-1);
			}
			yield break;
		}
		
		public override void Dispose()
		{ }
    }
}

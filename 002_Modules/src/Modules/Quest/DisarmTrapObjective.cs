/*
 * Objective that counts disarmed traps toward its maximum.
 */
using System;
using Core.Interface;
using static DiceRoller;
using UnityEngine;

namespace Modules.Quest
{
	public class DisarmTrapObjective : ProgressionObjective
	{
		public DisarmTrapObjective()
		{
		}
		public override string Description
		{
			get
			{
				String thistDescription = base.Description;
				return String.Format(thistDescription, this.maxProgression);
			}
		}

		public void UpdateObjective(IEntity trapEntity, DiceRollResult diceResult)
		{
			// Every call adds one; the trap and the dice result are not inspected.
			this.CurrentProgression++;
			this.ValidateCompletion();
		}
	}
}

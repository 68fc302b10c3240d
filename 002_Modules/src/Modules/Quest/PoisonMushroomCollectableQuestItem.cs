/*
 * Collectable quest item that gates collection behind a dice roll: a roll at or above
 * minRollForItem collects it through the base class, and a lower roll makes the mushroom cast a
 * configured attack spell on the collector. Every roll is published through a static delegate.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AttackSpell;
using UnityEngine;

namespace Modules.Quest
{
	public class PoisonMushroomCollectableQuestItem : CollectableQuestItem
	{
		public delegate void OnPoisonMushroomRollEvent(int roll);

		public static OnPoisonMushroomRollEvent OnPoisonMushroomRoll;

		[SerializeField, IdFromDatabase(typeof(AttackSpellId))]
		AttackSpellId spellCastOnFail;
		[SerializeField]
		int minRollForItem = 6;

		public override IEnumerator ApplyInteraction(InteractableAction action, IEntity source)
		{
			// Actions other than COLLECT do nothing and are not passed to the base class.
			if (action.Type == EInteractableActionType.COLLECT)
			{
				int rollDice = source.Dice.Roll(false);
				Debug.Log("Mushroom roll : " + rollDice);

				if (OnPoisonMushroomRoll != null)
					OnPoisonMushroomRoll.Invoke(rollDice);

				// With the default minimum of 6, a roll of 5 triggers the spell.
				if (rollDice >= minRollForItem)
					yield return base.ApplyInteraction(action, source);
				else
					yield return PerformAttackSpell(source);
			}
		}

		IEnumerator PerformAttackSpell(IEntity target)
		{
			IAttackSpellRequest spellRequest = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest(spellCastOnFail);
			yield return spellRequest;
			
			IBaseAttackSpell spell = spellRequest.attackSpell;
			
			yield return spell.UseAttackSpell(this, new List<IEntity> { target }, null);
			
			spellRequest.Dispose();
		}

		public override int GetStat(EStat id)
		{
			if (id == EStat.DamageMultiplier)
				return 100;
			return base.GetStat(id);
		}
	}
}

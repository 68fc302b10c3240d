/*
 * Narrative shown once when a configured character's hit points would fall to or below a threshold
 * after a hit.
 */
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using static DiceRoller;
using Modules.Character;
using TMPro;
using UnityEngine;

namespace Modules.Quest
{
	public class CharacterReceiveDamageNarrative : Narrative
	{
		[SerializeField]
		EntityId character;
		[SerializeField]
		int hpLevel;
		bool hasOccured = false;

		public CharacterReceiveDamageNarrative(string narrativeTextLocId, ENarrativeTeller narrativeTeller, bool isFullscreenBlocker) : base(narrativeTextLocId, narrativeTeller, isFullscreenBlocker)
		{
		}

		public void UpdateNarrative(DiceRollResult rollResult, int damage, IEntity source, BaseCharacter target)
		{
			if (hasOccured)
				return;
			// Predicts HP from the current stat minus incoming damage: 10 HP, 4 damage and hpLevel
			// 6 gives 6, which triggers.
			int currentHp = target.GetStat(EStat.HitPoints) - damage;
			if (target.Id == character && currentHp <= hpLevel)
			{
				ShowNarrative();
				hasOccured = true;
			}
		}
	}
}

/*
 * Narrative shown whenever the configured character spawns; isBoss is only exposed through
 * IsEntityBoss and plays no part in the check here.
 */
using Core.DataTypes;
using Core.Enum;
using Modules.Board;
using TMPro;
using UnityEngine;

namespace Modules.Quest
{
	public class VillainSpawnNarrative : Narrative
	{
		[SerializeField]
		EntityId id;
		[SerializeField]
		bool isBoss = true;
		
		public EntityId Id => id;
		public bool IsEntityBoss => isBoss;

		public VillainSpawnNarrative(string narrativeTextLocId, ENarrativeTeller narrativeTeller, bool isFullscreenBlocker) : base(narrativeTextLocId, narrativeTeller, isFullscreenBlocker)
		{
		}

		public void UpdateNarrative(Character.BaseCharacter character)
		{
			if (character != null && character.Id == id)
				this.ShowNarrative();
		}
	}
}

/*
 * Narrative shown whenever the configured character dies; a null target is ignored and the killer
 * is not used.
 */
using Core.DataTypes;
using Core.Enum;
using UnityEngine;

namespace Modules.Quest
{
	public class VillainDieNarrative : Narrative
	{
		[SerializeField]
		EntityId id;
		public EntityId Id => id;

		public VillainDieNarrative(string narrativeTextLocId, ENarrativeTeller narrativeTeller, bool isFullscreenBlocker) : base(narrativeTextLocId, narrativeTeller, isFullscreenBlocker)
		{
		}

		public void UpdateNarrative(Character.BaseCharacter target, Core.Interface.IEntity source)
		{
			if (target != null && target.Id == id)
				this.ShowNarrative();
		}
	}
}

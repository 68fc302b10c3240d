/*
 * Narrative shown each time the configured objective is reported; other objectives are ignored,
 * and it is not limited to once.
 */
using Core.Enum;
using TMPro;
using UnityEngine;

namespace Modules.Quest
{
	public class ObjectiveCompleteNarrative : Narrative
	{
		[SerializeField]
		Objective objective;

		public ObjectiveCompleteNarrative(string narrativeTextLocId, ENarrativeTeller narrativeTeller, bool isFullscreenBlocker) : base(narrativeTextLocId, narrativeTeller, isFullscreenBlocker)
		{
		}

		public void UpdateNarrative(Objective obj)
		{
			if (obj == objective)
				ShowNarrative();
		}
	}
}

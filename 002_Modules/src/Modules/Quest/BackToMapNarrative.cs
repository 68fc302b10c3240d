/*
 * Narrative shown once, with a 1.5 delay, the first time the map screen is reached after a win.
 */
using Core.Enum;
using TMPro;
using UnityEngine;

namespace Modules.Quest
{
	public class BackToMapNarrative : Narrative
	{
		bool hasOccured = false;

		public BackToMapNarrative(string narrativeTextLocId, ENarrativeTeller narrativeTeller, bool isFullscreenBlocker) : base(narrativeTextLocId, narrativeTeller, isFullscreenBlocker)
		{
		}

		public void UpdateNarrative(EScreen screen)
		{
			if (screen != EScreen.Map)
				return;
			// A map visit without a win leaves the narrative eligible for a later visit.
			if (!hasOccured)
			{
				if (GameEngine.Module<IGamePhasesModule>().Win)
				{
					hasOccured = true;
					ShowNarrative(1.5f);
				}
			}
		}
	}
}

/*
 * Narrative shown every time UpdateNarrative is called, with no condition or once-only guard.
 */
using Core.Enum;
using UnityEngine;

namespace Modules.Quest
{
	public class QuestBeginNarrative : Narrative
	{
		public QuestBeginNarrative(string narrativeTextLocId, ENarrativeTeller narrativeTeller, bool isFullscreenBlocker) : base(narrativeTextLocId, narrativeTeller, isFullscreenBlocker)
		{
		}

		public void UpdateNarrative()
		{
			ShowNarrative();
		}
	}
}

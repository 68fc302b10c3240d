/*
 * Narrative shown only when the outcome matches isVictory, so separate instances cover winning and
 * losing.
 */
using Core.Enum;
using UnityEngine;

namespace Modules.Quest
{
	public class QuestEndNarrative : Narrative
	{
		[SerializeField]
		bool isVictory;

		public QuestEndNarrative(string narrativeTextLocId, ENarrativeTeller narrativeTeller, bool isFullscreenBlocker) : base(narrativeTextLocId, narrativeTeller, isFullscreenBlocker)
		{
		}

		public void UpdateNarrative(bool win)
		{
			if (win == isVictory)
				ShowNarrative();
		}
	}
}

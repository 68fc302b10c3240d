/*
 * Narrative tied to one tile design, shown on every creation of that tile or only on a chosen
 * occurrence.
 */
using Core.DataTypes;
using Core.Enum;
using Modules.Board;
using TMPro;
using UnityEngine;

namespace Modules.Quest
{
	public class TileSpawnedNarrative : Narrative
	{
		[SerializeField]
		TileDesignId id;
		public TileDesignId Id => id;
		int occurences = 0;

		[SerializeField]
		int indexOfOccurence = -1;

		public TileSpawnedNarrative(string narrativeTextLocId, ENarrativeTeller narrativeTeller, bool isFullscreenBlocker) : base(narrativeTextLocId, narrativeTeller, isFullscreenBlocker)
		{
		}

		public void UpdateNarrative(TileCreated tileCreated, bool isStartingTile)
		{
			if (tileCreated.Id == id)
			{
				occurences++;

				// A negative index shows every time; otherwise the count is 1-based, so index 2
				// shows on the second tile only and 0 never matches.
				if (indexOfOccurence < 0 || indexOfOccurence == occurences)
					ShowNarrative();
			}
		}
	}
}

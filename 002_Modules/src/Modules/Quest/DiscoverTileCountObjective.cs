/*
 * Objective that counts each tile created on the board except the starting tile.
 */
using Modules.Board;
using UnityEngine;

namespace Modules.Quest
{
	public class DiscoverTileCountObjective : ProgressionObjective
	{
		public DiscoverTileCountObjective()
		{
		}

		public void UpdateObjective(TileCreated tileCreated, bool isStartingTile)
		{
			if (!isStartingTile)
			{
				CurrentProgression++;
				ValidateCompletion();
			}
		}
	}
}

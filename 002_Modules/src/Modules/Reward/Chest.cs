/*
 * Serializable chest record holding a rarity, a dungeon-chest flag and an opened state. The
 * constructor sets the first two, and Open marks the chest opened; no member here sets it back to
 * closed.
 */
using System;
using Core.Enum;
using UnityEngine;

namespace Modules.Reward
{
	[Serializable]
	public class Chest
	{
		[SerializeField] private ERarity rarity;
		[SerializeField] private bool isDungeonChest;
		/// <summary>
		/// Starts false, and only Open changes it.
		/// </summary>
		[SerializeField] private bool isOpened;

		public Chest(ERarity rarity, bool isDungeonChest)
		{
			this.rarity = rarity;
			this.isDungeonChest = isDungeonChest;
		}
		
		public ERarity Rarity { get { return rarity; } }

		public void Open()
		{
			isOpened = true;
		}
		
		public bool IsOpened { get { return isOpened; } } 

		public bool IsDungeonChest {get { return isDungeonChest; }}
	}
}

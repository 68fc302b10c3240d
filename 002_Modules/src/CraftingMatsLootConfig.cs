/*
 * Asset that holds crafting material loot settings keyed by rarity. Each entry gives a minimum and
 * maximum item count, a cap on distinct items, and a weighted list of item rarities. Editors fill
 * the nested serializable classes in the inspector, and code reads them only through the getters.
 */
using System.Collections.Generic;
using Core.Enum;
using UnityEngine;

public class CraftingMatsLootConfig : ScriptableObject
{
	[System.Serializable]
	public class RarityLootConfig
	{
		[System.Serializable]
		public class CraftingItemRarityProbability
		{
			[SerializeField]
			private ERarity itemRarity;
			[SerializeField]
			private int weight;

			public ERarity ItemRarity { get { return itemRarity; } }

			public int Weight { get { return weight; } }
		}
        
		
		[SerializeField]
		private ERarity itemRarity;
		/// <summary>
		/// Minimum and maximum both default to 1, so a new entry yields one item until it is
		/// edited.
		/// </summary>
		[SerializeField]
		private int minItemNb = 1;
		[SerializeField]
		private int maxItemNb = 1;
		[SerializeField]
		private int maxDifferentItemNb;
		[SerializeField]
		private List<CraftingItemRarityProbability> rarityProbability;

		public ERarity ItemRarity { get { return itemRarity; } }

		public int MinItemNb { get { return minItemNb; } }

		public int MaxItemNb { get { return maxItemNb; } }

		public int MaxDifferentItemNb { get { return maxDifferentItemNb; } }

		public List<CraftingItemRarityProbability> RarityProbability { get { return rarityProbability; } }
	}

	[SerializeField]
	private List<RarityLootConfig> rarityLootConfigs;

	/// <summary>
	/// Each call returns a new copy of the list, so callers cannot add or remove entries in the
	/// asset, but the RarityLootConfig objects themselves are shared.
	/// </summary>
	public List<RarityLootConfig> RarityLootConfigs { get { return new List<RarityLootConfig>(rarityLootConfigs); } }
}

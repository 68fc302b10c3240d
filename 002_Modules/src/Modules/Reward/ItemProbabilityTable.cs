/*
 * Item loot table asset. Reading Weights rebuilds a weight list for the weight system, leaving out
 * items that the inventory module reports as unique and already owned. The same read also rebuilds
 * a map from generated ids back to entries. GetItemProbability resolves a drawn id through that
 * map, so Weights must be read first, and each read replaces the map.
 */
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Modules.Inventory;
using Util.Weight;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Modules.Reward
{
	public class ItemProbabilityTable : ProbabilityTable
	{
		[SerializeField]
		private List<ItemProbability> itemProbabilities;

		private Dictionary<GenericId, ItemProbability> lootPerGenericID;
		private List<WeightSystem<GenericId>.WeightData> weights;
		


		public List<ItemProbability> ItemProbabilities
		{
			get { return itemProbabilities; }
		}

		public ItemProbability GetItemProbability(GenericId id)
		{
			// Throws KeyNotFoundException for ids not produced by the latest Weights read, and a
			// NullReferenceException if Weights has never been read.
			return lootPerGenericID[id];
		}

		public List<WeightSystem<GenericId>.WeightData> Weights
		{
			get
			{
				IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
				List<ItemId> uniqueInInventory = inventoryModule.GetAllUniqueInInventory();
				lootPerGenericID = new Dictionary<GenericId, ItemProbability>();
				weights = new List<WeightSystem<GenericId>.WeightData>();

				for (int i = 0; i < itemProbabilities.Count; i++)
				{
					if (uniqueInInventory.Contains(itemProbabilities[i].ItemId))
					{
						continue;
					}
					// Ids use the index in the full list, so skipped entries leave gaps. For
					// example, if entry 1 is owned, the ids are item_0 and item_2.
					GenericId genericId = new GenericId("item_" + i);
					WeightSystem<GenericId>.WeightData d =
						new WeightSystem<GenericId>.WeightData(genericId, itemProbabilities[i].Probability);
					lootPerGenericID.Add(genericId, itemProbabilities[i]);
					weights.Add(d);
				}

				return weights;
			}
		}
	}
}

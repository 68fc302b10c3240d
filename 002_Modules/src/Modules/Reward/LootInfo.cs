/*
 * Accumulates item loot as one entry per item id. Adding an id already present raises that entry's
 * quantity, and Merge folds another LootInfo in the same way.
 */
using System.Collections.Generic;
using Core.DataTypes;

namespace Modules.Reward
{
	public class LootInfo
	{

		private List<ItemLoot> items = new List<ItemLoot>();

		public void AddItem(ItemId itemId, int qnt)
		{

			// Find matches ids with ==. For example, adding 2 and then 3 of the same id leaves one
			// entry with quantity 5.
			ItemLoot itemLoot = items.Find(x => x.ItemId == itemId);
			
			if (itemLoot == null)
			{
				itemLoot = new ItemLoot(itemId, qnt);
				
				items.Add(itemLoot);
			}
			else
			{
				itemLoot.AddQuantity(qnt);
			}
		}

		/// <summary>
		/// The list is copied, but the ItemLoot objects are shared, so calling AddQuantity on them
		/// changes this loot.
		/// </summary>
		public List<ItemLoot> Items { get { return new List<ItemLoot>(items); } }
		
		public void Merge(LootInfo lootInfo)
		{
			// A null argument is ignored, leaving this loot unchanged.
			if (lootInfo != null)
			{
				foreach (var itemLoot in lootInfo.items)
				{
					AddItem(itemLoot.ItemId, itemLoot.Quantity);
				}
			}
		}

		public int TotalItemQuantity
		{
			get
			{
				int nb = 0;
				foreach (var itemLoot in items)
				{
					nb += itemLoot.Quantity;
				}

				return nb;
			}
		}
	}

	public class ItemLoot
	{
		private ItemId itemId;
		private int qnt;
		public ItemLoot(ItemId itemId, int qnt)
		{
			this.itemId = itemId;
			this.qnt = qnt;
		}
		
		public ItemId ItemId { get {return itemId; } }

		public int Quantity { get { return qnt; } }

		public void AddQuantity(int quantity)
		{
			qnt += quantity;
		}
	}
}

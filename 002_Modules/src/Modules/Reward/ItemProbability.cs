/*
 * Serializable loot entry holding an item id chosen from the database, a probability that
 * ItemProbabilityTable passes on as a draw weight, and a quantity per drop that defaults to 1.
 */
using System;
using Core.DataTypes;
using UnityEngine;

namespace Modules.Reward
{
	[System.Serializable]
	public class ItemProbability
	{
		[SerializeField, IdFromDatabase(typeof(ItemId))]
		private ItemId itemId;
		[SerializeField]
		private float probability;
		[SerializeField] 
		private int quantity = 1;

		public ItemId ItemId { get { return itemId; } }
        
		public int Quantity { get { return quantity; } }

		public float Probability { get { return probability; } }
	}
}

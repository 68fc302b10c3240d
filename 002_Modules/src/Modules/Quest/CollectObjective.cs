/*
 * Objective that adds collected quantities of one configured item type and completes when the
 * maximum is reached; other item types are ignored.
 */
using System;
using Core.DataTypes;
using Modules.Inventory;
using UnityEngine;

namespace Modules.Quest
{
	public class CollectObjective : ProgressionObjective
	{
		[SerializeField, IdFromDatabase(typeof(ItemId))]
		ItemId itemType;

		public ItemId ItemType => itemType;

		public CollectObjective()
		{
		}
		public override string Description
		{
			get
			{
				String thisDescription = base.Description;
				return String.Format(thisDescription, this.maxProgression);
			}
		}

		public void UpdateObjective(ItemData itemData, int quantity)
		{
			if (itemData.Id == itemType)
			{
				this.CurrentProgression += quantity;
				// Clamps overshoot: with maximum 5, progress 4 and quantity 3, progress becomes 5,
				// not 7.
				if (this.CurrentProgression > this.maxProgression)
				{
					this.CurrentProgression = this.maxProgression;
				}
				this.ValidateCompletion();
			}
		}
	}
}

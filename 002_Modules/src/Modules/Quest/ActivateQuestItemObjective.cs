/*
 * Objective that counts activations of one configured interactable quest item and ends the game if
 * that item is destroyed instead.
 */
using System;
using Core.DataTypes;
using UnityEngine;

namespace Modules.Quest
{
	public class ActivateQuestItemObjective : ProgressionObjective
	{
		[SerializeField, IdFromDatabase(typeof(EntityId))]
		private EntityId interactableQuestItemId;

		public EntityId TileType => interactableQuestItemId;

		public ActivateQuestItemObjective()
		{
		}
		public override string Description
		{
			get
			{
				String thisDescription = base.Description;
				// Fills the first placeholder of the base description with the required count.
				return String.Format(thisDescription, this.maxProgression);
			}
		}

		public void UpdateObjective(EntityId entityId, bool isDestroyed)
		{
			if (entityId.Equals(interactableQuestItemId))
			{
				// Destroying the tracked item sets GameOver without adding any progression.
				if (isDestroyed)
				{
					IGamePhasesModule module = GameEngine.Module<IGamePhasesModule>();
					module.GameOver = true;
				}
				else
				{
					this.CurrentProgression += 1;
					this.ValidateCompletion();
				}
			}
		}
	}
}

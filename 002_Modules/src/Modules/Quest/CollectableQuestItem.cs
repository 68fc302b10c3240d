/*
 * Quest item on the board that offers a single Collect action to an entity in range. Applying the
 * action shows the loot for one unit of the configured item and waits for that to finish. It then
 * hides the visual and removes the item from its board square, waiting on the board's removal
 * routine when one is returned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.Interface;
using Core.DataTypes;
using Modules.Reward;

namespace Modules.Quest
{
    public class CollectableQuestItem : InteractableQuestItem
    {
        [SerializeField]
        [IdFromDatabase(typeof(ItemId))]
        private ItemId itemId;

        [SerializeField]
        [LocId]
        private string nameLoc;

        public string NameLoc
        {
            get
            {
                return nameLoc;
            }
        }

        public override List<InteractableAction> GetAvailableActions(IEntity source)
        {
            var actions = new List<InteractableAction>();
            // Out of range the list is empty, so no action is offered.
            if (IsSourceInRange(source))
            {
                actions.Add(new InteractableAction("Collect", EInteractableActionType.COLLECT));
            }
            return actions;
        }

        public override IEnumerator ApplyInteraction(InteractableAction action, IEntity source)
        {
            if (action.Type == EInteractableActionType.COLLECT)
            {
                var gamePhaseModule = GameEngine.Module<IGamePhasesModule>();
                var loot = new ItemLoot(itemId, 1);
                yield return StartCoroutine(gamePhaseModule.ShowLoot(loot, false));
                RemoveVisual();
                var boardModule = GameEngine.Module<IBoardModule>();
                var currentSquareId = boardModule.GetSquareIdFromEntity(this);
                var routine = boardModule.RemoveEntityFromSquare(currentSquareId, this);
                // The removal routine may be null, in which case nothing is awaited.
                if (routine != null)
                {
                    yield return routine();
                }
            }
            // Any other action type does nothing beyond this one-frame yield.
            yield return null;
        }
    }
}

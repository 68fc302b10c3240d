/*
 * A board entity that holds one chest, drawn at Start from the reward module's dungeon table, and
 * offers an Open action to a source within one square. Opening draws the loot first, then plays
 * the sound and the Open animation, and waits for the visual's animation event. It then shows each
 * looted item through the game phases module and finally raises OnOpenChest. Start must run before
 * any interaction, because chest and rewardModule are only set there.
 */
using System;
using System.Collections.Generic;
using Modules.Board;
using Modules.Entity;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using Torrotor.Framework.AssetBundle;
using Torrotor.Framework.Diagnostics;

namespace Modules.Reward
{
    public class RandomChestEntity : BaseEntity, IInteractable
    {
        /// <summary>
        /// Set in Start; until then VisualAssetPath returns null.
        /// </summary>
        private IRewardModule rewardModule;
        /// <summary>
        /// The chest this entity stands for; its IsOpened flag gates both the offered action and
        /// ApplyInteraction.
        /// </summary>
        private Chest chest;

        public RandomChestEntity() : base()
        {
        }

        /// <summary>
        /// Static hook raised with this entity once a chest has finished opening; it starts as a
        /// no-op lambda, so Invoke needs no null check.
        /// </summary>
        public static System.Action<IEntity> OnOpenChest = (IEntity a) => { };

        public void Start()
        {
            rewardModule = GameEngine.Module<IRewardModule>();
            // Passing true selects the dungeon chest probability table; the result is null when
            // that table gives no usable weight.
            chest = rewardModule.GetRandomChest(true);

            // AddVisual is an enumerator, so it is run through the coroutine runner rather than
            // called directly.
            GameEngine.CoroutineRunner.Invoke(AddVisual());
        }

        #region IInteractable

        public List<InteractableAction> GetAvailableActions(IEntity source)
        {
            List<InteractableAction> availableActions = new List<InteractableAction>();

            // The Open action is listed only while the source is in range and the chest is still
            // closed; otherwise the list comes back empty.
            if (IsSourceInRange(source) && !chest.IsOpened)
            {
                availableActions.Add(new InteractableAction("Open", EInteractableActionType.OPEN_CHEST));
            }

            return availableActions;
        }

        /// <summary>
        /// Collects the squares within a one-square range of this entity and reports whether the
        /// source's square is among them; the flag arguments are handed to the board module as they
        /// stand.
        /// </summary>
        private bool IsSourceInRange(IEntity source)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            SquareId entityPosId = boardModule.GetSquareIdFromEntity(this);
            SquareId sourcePosId = boardModule.GetSquareIdFromEntity(source);

            List<SquareId> movableSquares = boardModule.GetSquaresInRange(this,
                                                                          entityPosId, false,
                                                                          new PathfindingRange(1, EDistanceUnit.Square), null, true, true);

            return movableSquares.Contains(sourcePosId);
        }

        public System.Collections.IEnumerator ApplyInteraction(InteractableAction action, IEntity source)
        {
            // Only OPEN_CHEST on a closed chest does anything; any other action goes straight to
            // the final yield.
            if ((action.Type == EInteractableActionType.OPEN_CHEST) && (!chest.IsOpened))
            {
                IRewardModule rewardModule = GameEngine.Module<IRewardModule>();


                // The loot is drawn before any animation, through GetLootFromChest, which also
                // opens the chest.
                LootInfo loot = rewardModule.GetLootFromChest(chest);


                // The animation event callback sets this flag, and the loop below polls it once
                // per frame.
                bool openDone = false;

                TriggerAnimationEvent effects = Visual.GetComponent<TriggerAnimationEvent>();
                TriggerAnimationEvent.AnimationStepReachedEvent callback = (object sender, string trigger) =>
                {
                    openDone = true;
                };

                // Subscribing before the Open trigger fires lets the event raised by that
                // animation reach the callback.
                effects.AnimationStepReached += callback;

                ISoundModule soundModule = GameEngine.Module<ISoundModule>();
                soundModule.PlaySound(new SoundId("SFX_Chest_Open"), null, null);

                SetAnimatorTrigger("Open");

                // Resumes only after the visual raises AnimationStepReached, whatever the trigger
                // name.
                while (!openDone)
                {
                    // Waiting for end of animation
                    yield return null;
                }

                visual.GetComponent<ChestVisualBehavior>().openedFX.SetActive(true);

                // Unsubscribing after the wait stops later animation events on the same visual
                // from touching openDone.
                effects.AnimationStepReached -= callback;

                // Items are shown one at a time before the opened effect is switched off again.
                yield return AddLoot(source, loot);

                visual.GetComponent<ChestVisualBehavior>().openedFX.SetActive(false);

                // Raised only after every looted item has been shown.
                OnOpenChest.Invoke(this);
            }

            yield return null;
        }

        /// <summary>
        /// Shows each looted item in turn and records the chest's rarity once per item, so a loot
        /// of two items records the rarity twice.
        /// </summary>
        public System.Collections.IEnumerator AddLoot(IEntity entity, LootInfo loot)
        {
            IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();

            foreach (ItemLoot item in loot.Items)
            {
                yield return gamePhasesModule.ShowLoot(item, true);

                gamePhasesModule.AddOpenedChest(chest.Rarity);
            }
        }

        #endregion //IInteractable

        public override AssetPath VisualAssetPath
        {
            get
            {
                // Before Start has fetched the reward module this returns null; after that it
                // returns the dungeon visual path for the chest's rarity, which is also null when
                // no visual is configured.
                if (rewardModule != null)
                {
                    return rewardModule.GetDungeonChestVisualAssetPath(chest.Rarity);
                }
                return null;
            }
        }

    }
}

/*
 * Owns the progression subsystems for heroes, the player, quests, the quest in progress and
 * endless mode. Initialize_Internal waits for the config asset, builds each subsystem from its
 * part of the config, sets the default hero selection, then subscribes to the save module's
 * slot-loaded event; Dispose removes that handler. Saving and slot loading are passed on to the
 * same four persistent subsystems. GetOverallProgression scores a stored slot against the quest
 * graph without touching the live state.
 */
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Torrotor.Framework.AssetBundle;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

namespace Modules.Progression
{
    public class ProgressionModule : BaseModule, IProgressionModule
    {
        /// <summary>
        /// This field is null until Initialize_Internal has loaded the asset, and every member that
        /// reads the config depends on it.
        /// </summary>
        private ProgressionModuleConfig config;
        private IHeroesProgression heroesProgression;
        private IPlayerProgression playerProgression;
        private IQuestProgression questProgression;
        private ICurrentQuestProgression currentQuestProgression;
        private IEndlessProgression endlessProgression;

        public ProgressionModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
        {
        }

        #region Accessors
        public IHeroesProgression HeroesProgression
        {
            get { return heroesProgression; }
        }

        public IPlayerProgression PlayerProgression
        {
            get { return playerProgression; }
        }

        public IQuestProgression QuestProgression
        {
            get { return questProgression; }
        }

        public ICurrentQuestProgression CurrentQuestProgression
        {
            get { return currentQuestProgression; }
        }

        public IEndlessProgression EndlessProgression
        {
            get { return endlessProgression;  }
        }
        #endregion

        protected override IEnumerator Initialize_Internal()
        {
            var configRequest = AssetBundleModule.GetAsset<ProgressionModuleConfig>(moduleConfigPath);
            // Suspends the coroutine until the asset request finishes, so configRequest.Asset is
            // ready on the next line.
            yield return configRequest;
            config = configRequest.Asset;

            heroesProgression = new HeroesProgression();
            // The subsystems are built only after config is assigned, because their constructors
            // take parts of it.
            playerProgression = new PlayerProgression(config.PlayerConfig);
            questProgression = new QuestProgression(config.GraphConfig);
            currentQuestProgression = new CurrentQuestProgression();
            endlessProgression = new EndlessProgression(config.Leaderboards);

            // Sets the starting selection state for four heroes, two selected and two not, before
            // this module has subscribed to slot loads.
            heroesProgression.GetHeroProgression(HeroUtil.GetEntityId(EHero.ArtusCimber)).ToggleHeroSelection(true, false);
            heroesProgression.GetHeroProgression(HeroUtil.GetEntityId(EHero.Asharra)).ToggleHeroSelection(false, false);
            heroesProgression.GetHeroProgression(HeroUtil.GetEntityId(EHero.Birdsong)).ToggleHeroSelection(false, false);
            heroesProgression.GetHeroProgression(HeroUtil.GetEntityId(EHero.Dragonbait)).ToggleHeroSelection(true, false);

            var saveModule = GameEngine.Module<ISaveModule>();
            // Subscribed last, so a slot load reaches the subsystems only after all of them exist.
            // Dispose removes the same handler.
            saveModule.OnSlotLoadedEvent += OnSlotSaveLoaded;
        }

        public List<QuestId> GetAllQuestsIds(bool includeTutorial = false)
        {
            var quests = new List<QuestId>();
            var graphConfig = config.GraphConfig;
            // The graph may list a quest more than once. The Contains check keeps only the first
            // occurrence, so each id appears once, in graph order.
            foreach (var entry in graphConfig.QuestGraph)
            {
                var quest = entry.Quest;
                if (!quests.Contains(quest))
                    quests.Add(quest);
            }
            // Since the list has no duplicates, a single Remove drops the tutorial entirely.
            if (!includeTutorial && quests.Contains(this.config.GraphConfig.TutorialQuestId))
                quests.Remove(this.config.GraphConfig.TutorialQuestId);
            return quests;
        }

        public DifficultyConfig GetDifficultyConfig(EDifficulty difficulty)
        {
            // Returns the first config whose difficulty matches, or the type's default when none
            // does.
            return config.Difficulties.FirstOrDefault(d => d.Difficulty == difficulty);
        }

        public QuestId FinaleQuestId { 
            get { return config.GraphConfig.FinalQuestId; } 
        }

        public void SaveProgression()
        {
            // Each subsystem writes its own part. QuestProgression also asks the save module to
            // write the selected slot.
            questProgression.SaveProgression();
            endlessProgression.SaveProgression();
            heroesProgression.SaveProgression();
            playerProgression.SaveProgression();
        }

        private void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave)
        {
            questProgression.OnSlotSaveLoaded(slot, slotSave);
            endlessProgression.OnSlotSaveLoaded(slot, slotSave);
            heroesProgression.OnSlotSaveLoaded(slot, slotSave);
            playerProgression.OnSlotSaveLoaded(slot, slotSave);
            // The tutorial module is updated from the same slot after the progression subsystems.
            GameEngine.Module<ITutorialModule>().OnSlotSaveLoaded(slot, slotSave);
        }

        public float GetOverallProgression(ESlots slot)
        {
            var saveModule = GameEngine.Module<ISaveModule>();
            // Reads the stored slot rather than the live subsystems, so slots that are not
            // selected can be scored too. An empty slot scores 0.
            var slotSave = saveModule.GetSlotSave(slot);

            if (slotSave == null)
            {
                return 0.0f;
            }

            float progression = 0.0f;
            int totalDifficulty = 0;
            var save = slotSave.QuestProgressionSave.LoadProgression();
            // 3 is the maximum difficulty the player can achieve
            var totalDifficultyMax = config.GraphConfig.QuestGraph.Count * 3;
            // The tutorial is matched by this fixed id, not by GraphConfig.TutorialQuestId.
            var tutorialQuestId = new QuestId("Quest_Tutorial");

            foreach (var pair in save)
            {
                // Only 3 for the Tutorial, normal, hard, horrific
                if (pair.Key == tutorialQuestId)
                {
                    // The tutorial adds the full 3 whatever its stored best difficulty, and it
                    // counts even if it is not in the graph.
                    totalDifficulty += 3;
                    continue;
                }

                // We might have a quest save that exist in us no db
                var questFound = config.GraphConfig.QuestGraph.Find(x => x.Quest == pair.Key);
                // Saved quests that are not in the graph add nothing. A graph quest stored with
                // any other difficulty, such as None, also adds nothing.
                if (questFound != null)
                {
                    switch (pair.Value.BestDifficulty)
                    {
                        case EDifficulty.Normal:
                            totalDifficulty += 1;
                            break;
                        case EDifficulty.Hard:
                            totalDifficulty += 2;
                            break;
                        case EDifficulty.Horrific:
                            totalDifficulty += 3;
                            break;
                    }
                }
            }

            // Example: a graph of 12 entries and a save holding the tutorial, one quest at Hard
            // and one at Horrific give (3 + 2 + 3) / 36 ≈ 0.22.
            progression = (float)totalDifficulty / (float)totalDifficultyMax;
            return progression;
        }

        public override void Dispose()
        {
            var saveModule = GameEngine.Module<ISaveModule>();
            // Unsubscribing before base.Dispose stops the save module from calling into subsystems
            // of a disposed module.
            saveModule.OnSlotLoadedEvent -= OnSlotSaveLoaded;
            base.Dispose();
        }
    }
}

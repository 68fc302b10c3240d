/*
 * Turns game events into Steam achievement unlocks. Initialization loads the
 * AchievementModuleConfig asset, subscribes to monster-defeated, phase-start and armory unlock
 * events, registers two cheats and starts a coroutine that ticks once per second. Callers report
 * quest completion, dice rolls, pounces and the stun challenge through the public methods. Every
 * unlock goes through UnlockAchievement, which only sets the achievement and raises storeStats;
 * the coroutine then stores the stats with Steam and retries each second until that succeeds.
 * Every handler and public method reads the config, so none may run before initialization has
 * loaded it.
 */
using System.Collections;
using System.Linq;
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Encounter;
using Modules.Progression;
using Steamworks;
using UnityEngine;
using Torrotor.Framework.AssetBundle;
using Torrotor.Framework.Diagnostics;
using Modules.Character;
using Modules.Cheat;
using Modules.Sound;

namespace Modules.Achievement
{
    public class AchievementModule : BaseModule, IAchievementModule
    {
        AchievementModuleConfig config;
        IAssetRequest<AchievementModuleConfig> configRequest;
        /// <summary>
        /// Counts pounces from the monster set in the KotharPounceChallenge entry; only
        /// ResetKotharPounceCount sets it back to 0.
        /// </summary>
        int kotharPounceCount;
        /// <summary>
        /// Starts true and is set back to true when a run starts with hero positioning, so one
        /// failed Kothar run blocks that achievement only until the next run.
        /// </summary>
        bool kotharAchievementSucceed = true;

        public AchievementModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
        {
        }

        void InitCheats()
        {
            var cheat = GameEngine.Module<ICheatModule>();
            cheat.AddCheat(new CallMethodCheatInfo("Reset All Achievements", "Achievements", ResetAllAchievements));
            cheat.AddCheat(new CallMethodCheatInfo("Show Achievement Update logs", "Achievements", ToggleCheatLogs));
        }
        
        void ResetAllAchievements()
        {
            // Passing true clears the achievements as well as the stats.
            SteamUserStats.ResetAllStats(true);
        }
        /// <summary>
        /// Flipped by the second cheat; while true, each coroutine tick writes a log line.
        /// </summary>
        bool showUpdateLog = false;
        void ToggleCheatLogs()
        {
            showUpdateLog = !showUpdateLog;
        }

        #region Module

        protected override IEnumerator Initialize_Internal()
        {
            // The config must be loaded before subscribing, since every handler reads it as soon
            // as an event arrives.
            this.configRequest = AssetBundleModule.GetAsset<AchievementModuleConfig>(this.moduleConfigPath);
            yield return this.configRequest;
            this.config = this.configRequest.Asset;

            GameEngine.Module<IGamePhasesModule>().OnMonsterDefeated += AchievementModule_OnMonsterDefeated;
            GameEngine.Module<IGamePhasesModule>().OnPhaseStart += AchievementModule_OnPhaseStart;
            GameEngine.Module<IArmoryModule>().OnUnlockedEvent += ArmoryModule_UnlockItem;
            InitCheats();
            yield return null;

            // Started rather than yielded, so initialization ends while the loop keeps running.
            StartCoroutine(this.Update_Internal());
        }

        /// <summary>
        /// Runs three checks after each quest completion: the quest's own entry in
        /// QuestAchievements, the all-quests achievements for each difficulty, and the two
        /// party-size challenges. The all-quests scan reads every quest's progression on each call,
        /// so an achievement that is already unlocked is simply set again.
        /// </summary>
        public void OnQuestCompleted(QuestId id)
        {
            var questEntry = config.QuestAchievements.FirstOrDefault(e => e.Quest == id);
            if (questEntry != null)
                UnlockAchievement(questEntry.AchievementId);

            var normalQuests = new System.Collections.Generic.List<QuestId>();
            var hardQuests = new System.Collections.Generic.List<QuestId>();
            var horrificQuests = new System.Collections.Generic.List<QuestId>();
            var allQuestsIds = GameEngine.Module<IProgressionModule>().GetAllQuestsIds(false);
            IQuestProgression questModule = GameEngine.Module<IProgressionModule>().QuestProgression;
            // A quest counts for every difficulty up to its best one, so a best of Hard lands in
            // the normal and hard lists. Quests with no progression or any other BestDifficulty
            // value are skipped and hold back all three achievements.
            foreach (QuestId quest in allQuestsIds)
            {
                var progression = questModule.GetProgression(quest);
                if (progression == null)
                    continue;
                // Warning : Those conditions only works if we don't use EDifficulty as a BitMask !!!
                if (progression.BestDifficulty == EDifficulty.Horrific)
                {
                    normalQuests.Add(quest);
                    hardQuests.Add(quest);
                    horrificQuests.Add(quest);
                }
                else if (progression.BestDifficulty == EDifficulty.Hard)
                {
                    normalQuests.Add(quest);
                    hardQuests.Add(quest);
                }
                else if (progression.BestDifficulty == EDifficulty.Normal)
                {
                    normalQuests.Add(quest);
                }
            }
            // Example: with 10 quests, all 10 at Normal or better and 9 at Hard or better, only
            // the Normal achievement unlocks. With no quests at all, each count is 0 and all three
            // unlock.
            if (normalQuests.Count == allQuestsIds.Count)
                UnlockAchievement(config.AllQuestsCompleteNormal.AchievementId);
            if (hardQuests.Count == allQuestsIds.Count)
                UnlockAchievement(config.AllQuestsCompleteHard.AchievementId);
            if (horrificQuests.Count == allQuestsIds.Count)
                UnlockAchievement(config.AllQuestsCompleteHorrific.AchievementId);

            IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
            // The hero challenge needs exactly one hero in the party; the Kothar challenge needs
            // exactly four and a run without a second pounce.
            if (id == config.CompleteChallengeHero.Quest && gamePhasesModule.Heroes.Count == 1)
                UnlockAchievement(config.CompleteChallengeHero.AchievementId);

            if (id == config.KotharPounceChallenge.Quest && kotharAchievementSucceed && gamePhasesModule.Heroes.Count == 4)
                UnlockAchievement(config.KotharPounceChallenge.AchievementId);
        }

        public void ResetKotharPounceCount()
        {
            this.kotharPounceCount = 0;
        }

        /// <summary>
        /// Sources other than the configured monster are ignored; one pounce is allowed and the
        /// second clears kotharAchievementSucceed, which zeroing the counter does not restore.
        /// </summary>
        public void IncrementKotharPounceCount(IEntity source)
        {
            if (source.Id == config.KotharPounceChallenge.Monster)
            {
                ++this.kotharPounceCount;
                if (this.kotharPounceCount > 1)
                    this.kotharAchievementSucceed = false;
            }
        }

        public void SucceedVegepygmyChallenge()
        {
            UnlockAchievement(config.VegepygmyStunChallenge.AchievementId);
        }

        /// <summary>
        /// Only an exact 20 unlocks; any other roll does nothing.
        /// </summary>
        public void CheckDiceRollAchievement(int diceRoll)
        {
            if (diceRoll == 20)
                UnlockAchievement(config.First20DiceRoll.AchievementId);
        }
        #endregion    

        #region Events

        /// <summary>
        /// Ignores which hero and item were unlocked and rechecks the whole armory: the first-item
        /// achievement is set on every call, each crafting entry is tested for its own hero and
        /// rarity, then every hero except None must have every rarity unlocked for the all-items
        /// achievement.
        /// </summary>
        private void ArmoryModule_UnlockItem(EHero arg1, ItemId arg2)
        {
            IArmoryModule armoryModule = GameEngine.Module<IArmoryModule>();
            
            UnlockAchievement(config.FirstItemCrafted.AchievementId);
                
            var craftingAchievement = config.CraftingAchievements;
            foreach (CraftingAchievementEntry entry in craftingAchievement)
            {
                if (armoryModule.IsAllUnlocked(entry.Hero, entry.Rarity))
                {
                    UnlockAchievement(entry.AchievementId);
                }
            }

            bool allItemsCrafted = true;
            foreach (EHero hero in System.Enum.GetValues(typeof(EHero)))
            {
                if (hero == EHero.None)
                    continue;

                foreach (ERarity rarity in System.Enum.GetValues(typeof(ERarity)))
                {
                    if (!armoryModule.IsAllUnlocked(hero, rarity))
                        allItemsCrafted = false;
                }
                
            }
            if (allItemsCrafted)
            {
                UnlockAchievement(config.AllItemsCrafted.AchievementId);
            }
            
        }

        void AchievementModule_OnPhaseStart(IPhase phase)
        {
            // The pounce counter is not reset here; that is left to ResetKotharPounceCount.
            if (phase is Modules.GamePhases.HeroPositioningPhase)
                this.kotharAchievementSucceed = true;
        }

        void AchievementModule_OnMonsterDefeated(BaseMonster monster)
        {
            // Only the first entry matching the defeated monster's id unlocks; later matches are
            // ignored.
            var monsterEntry = config.MonsterDefeatedAchievements.FirstOrDefault(e => e.Monster == monster.Id);
            if (monsterEntry != null)
                UnlockAchievement(monsterEntry.AchievementId);
        }

        #endregion

        #region Steam Achievement

        /// <summary>
        /// Sets the achievement in Steam's local state and leaves storing to Update_Internal;
        /// storeStats is raised whatever SetAchievement returned. Without Steam it only logs and
        /// the flag is untouched.
        /// </summary>
        void UnlockAchievement(string id)
        {
            if (!SteamManager.Initialized)
            {
                Debug.Log("Achievement could not be unlocked, Steam is not initialized!");
                return;
            }

            bool achievement = SteamUserStats.SetAchievement(id);
            Debug.Log($"Achievement unlocked : {id} (unlock = {achievement})");
            this.storeStats = true;
        }

        /// <summary>
        /// Set by each unlock and cleared only once StoreStats reports success.
        /// </summary>
        private bool storeStats;

        /// <summary>
        /// Endless loop at one iteration per second: it runs Steam callbacks, then stores pending
        /// stats, and a failed store leaves storeStats set so the next tick tries again. Steam's
        /// initialized state is only logged here and does not stop the loop.
        /// </summary>
        public IEnumerator Update_Internal()
        {
            bool steamInitialized = SteamManager.Initialized;
            Debug.Log($"AchievementModule: Update_Internal, Steam Manager is initialized = {steamInitialized}");
            while (true)
            {
                yield return new WaitForSeconds(1);
                SteamAPI.RunCallbacks();
                if (showUpdateLog)
                    Debug.Log("AchievementModule: Update_Internal tick");

                if (this.storeStats)
                {
                    bool stored = SteamUserStats.StoreStats();
                    Debug.Log($"AchievementModule: Store stats with success = {stored}");
                    this.storeStats = !stored;
                }
            }
        }

        #endregion

        #region Disposable

        /// <summary>
        /// Removes the same three handlers that Initialize_Internal added, before the base dispose.
        /// </summary>
        public override void Dispose()
        {
            GameEngine.Module<IGamePhasesModule>().OnMonsterDefeated -= AchievementModule_OnMonsterDefeated;
            GameEngine.Module<IGamePhasesModule>().OnPhaseStart -= AchievementModule_OnPhaseStart;
            GameEngine.Module<IArmoryModule>().OnUnlockedEvent -= ArmoryModule_UnlockItem;
            base.Dispose();
        }

        #endregion
    }
}

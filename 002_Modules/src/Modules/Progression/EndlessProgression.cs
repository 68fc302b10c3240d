/*
 * Tracks the best endless-mode results per hero count and submits exploration and kill-count
 * scores to Steam leaderboards. It also moves the results to and from the selected save slot.
 * Entries are created on first use of a hero count.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.DataTypes;
using Core.Interface;

namespace Modules.Progression
{
    public class EndlessProgression : IEndlessProgression
    {
        
        private ReadOnlyCollection<LeaderboardConfig> leaderboards = default;
        private Dictionary<int, QuestProgressionEntry> endlessProgression = new Dictionary<int, QuestProgressionEntry>();

        public EndlessProgression(ReadOnlyCollection<LeaderboardConfig> leaderboards)
        {
            this.leaderboards = leaderboards;
        }
        
        /// <summary>
        /// Takes a snapshot of the current best into PreviousProgression before merging the new
        /// info, so callers can compare old and new results. Leaderboard submission in between does
        /// not touch the entry.
        /// </summary>
        public void RegisterNewProgression(int heroCount, QuestProgressionInfo info)
        {
            CheckIfEntryExist(heroCount);
            PreviousProgression = endlessProgression[heroCount].GetInfo();

            RegisterNewScore(heroCount, LeaderboardConfig.LeaderboardType.Exploration, info.BestTileExplored);
            RegisterNewScore(heroCount, LeaderboardConfig.LeaderboardType.KillCount, info.BestKillCount);
            
            endlessProgression[heroCount].RegisterNewProgression(info);
        }

        public QuestProgressionInfo PreviousProgression { get; private set; }

        public QuestProgressionInfo GetProgression(int heroCount, QuestId id)
        {
            // The quest id is not used; the entry depends on hero count alone.
            CheckIfEntryExist(heroCount);
            
             return endlessProgression[heroCount].GetInfo();
        }
        
        private void CheckIfEntryExist(int heroCount)
        {
            if (!endlessProgression.ContainsKey(heroCount))
            {
                endlessProgression.Add(heroCount, new QuestProgressionEntry());
            }
        }

        private void RegisterNewScore(int heroCount, LeaderboardConfig.LeaderboardType type, int score)
        {
            // When Steam is not running, scores are not submitted, but local progression is still
            // recorded by the caller.
            if (!SteamManager.Initialized)
            {
                return;
            }
            
            var config = GetLeaderboardConfig(heroCount, type);

            // A fresh uploader runs as its own coroutine for each score, so the two scores of one
            // registration upload independently.
            var steamLeaderboards = new SteamLeaderboards();
            
            GameEngine.CoroutineRunner.Invoke(steamLeaderboards.UpdateScore(config.Id, score));
        }

        private LeaderboardConfig GetLeaderboardConfig(int heroCount, LeaderboardConfig.LeaderboardType type)
        {
            // First throws InvalidOperationException when no configured leaderboard matches both
            // the hero count and the type.
            return leaderboards.First(l => l.HeroCount == heroCount && l.Type == type);
        }
        
        public void SaveProgression()
        {
            var saveModule = GameEngine.Module<ISaveModule>();

            var slotSave = saveModule.GetSelectedSlotSave();

            if (slotSave != null)
            {
                slotSave.EndlessProgressionSave.SaveProgression(endlessProgression);
            }
            
            // The slot is saved even when no slot save was found.
            saveModule.SaveSelectedSlotSave();
        }
        
        public void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave)
        {
            // Replaces the whole dictionary with what the slot stored, dropping unsaved entries.
            endlessProgression = slotSave.EndlessProgressionSave.LoadProgression();
        }
   
    }
}

using Modules.Progression;
using Modules;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

namespace Modules.Progression
{
    /// <summary>
    /// Manages the game progression experience, experience gain, level-up.
    /// </summary>
    public class PlayerProgression : IPlayerProgression
    {
        public delegate void OnLevelUpEvent(int newLevel, List<PlayerProgressionReward> rewards);
        public delegate void OnHeroSlotUnlockedEvent();
        public delegate void OnXpModifiedEvent(int exp);

        public event OnLevelUpEvent OnLevelUp;
        public event OnHeroSlotUnlockedEvent OnHeroSlotUnlocked;
        public event OnXpModifiedEvent OnXpModified;

        private PlayerProgressionConfig config;
        private List<PlayerProgressionSave.EntityKillCount> bossKilledCounts = new List<PlayerProgressionSave.EntityKillCount>();

        public int Experience { get; private set; }
        public int Level { get; private set; }
        public int HeroSlotToUnlock { get; private set; }
        public List<PlayerProgressionSave.EntityKillCount> BossKilledCounts => bossKilledCounts;

        /// <summary>
        /// Construct the progression experience
        /// </summary>
        public PlayerProgression(PlayerProgressionConfig config)
        {
            Experience = 0;
            Level = 1;
            this.config = config;
        }

        /// <summary>
        /// Add experience, check for level-up, and notify other class of the update 
        /// </summary>
        public void AddExperience(int amount)
        {
            // Experience may go negative on a negative amount; no level is ever lost, since
            // CheckIfLevelUp only moves upward.
            Experience += amount;
            // The level-up check runs before the XP event and the save, so listeners and the save
            // both see the post-level-up values.
            CheckIfLevelUp();
            if (OnXpModified != null)
            {
                OnXpModified.Invoke(Experience);
            }
            SaveProgression();
        }

        /// <summary>
        /// Check if a level-up should be done. Trigger the level-up and recursivly spend remaining xp
        /// to level-up, if needed.
        /// </summary>
        private void CheckIfLevelUp()
        {
            // Each level starts from zero XP, so the threshold is per level and not cumulative.
            var requiredExp = GetRequiredExperience(Level + 1); // Is the minimum experience needed to level-up
            if (Experience >= requiredExp)
            {
                var remainingExp = Experience - requiredExp; // Save the remaining experience
                // Experience is reset before recursing, so the leftover is re-added through
                // AddExperience and can chain several level-ups from one large gain.
                Experience = 0;
                Level += 1;

                // Listeners receive the new level and its rewards before analytics and slot unlock
                // run, so HeroSlotToUnlock has not yet been incremented when OnLevelUp fires.
                if (OnLevelUp != null)
                    OnLevelUp(Level, GetLevelRewards(Level));

                AnalyticsManager.LevelUp(Level);

                CheckForHeroSlotUnlock(Level);

                // This nested call also fires OnXpModified and saves, so one big gain produces one
                // XP event and one save per level reached, plus the outer ones.
                AddExperience(remainingExp); // Spend remaining experience
            }
        }

        /// <summary>
        /// Get the amount of experience required to reach a level
        /// </summary>
        public int GetRequiredExperience(int level)
        {
            // Past the soft cap the cost stops growing. For example, with base 100, multiplier 50
            // and cap 20, level 25 costs 100 + 50*20 = 1100, the same as level 20.
            level = Mathf.Clamp(level, 0, config.LevelSoftCap);
            return config.BaseXpPerLevel + config.XpPerLevelMultiplier * level;
        }

        /// <summary>
        /// Check if a new my hero slot should be unlocked
        /// </summary>
        private void CheckForHeroSlotUnlock(int level)
        {
            if(IsHeroSlotUnlocked(level))
            {
                // This is a counter, not a flag: several slots unlocked before the modal is shown
                // add up until OnHeroSlotUnlockedShown resets it to zero.
                HeroSlotToUnlock += 1;
                Debug.Log("## LevelUp ## New Hero slot unlocked");
                if (OnHeroSlotUnlocked != null)
                    OnHeroSlotUnlocked();
            }
        }

        /// <summary>
        /// Check if a hero slot is unlocked at the given level
        /// </summary>
        private bool IsHeroSlotUnlocked(int level)
        {
            // This matches an exact level only, so the order of the list does not matter here.
            for (int i = config.SlotUnlockLevel.Count - 1; i >= 0; i--)
            {
                if (level == config.SlotUnlockLevel[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The rarest chest whose LevelMultiple divides the level wins; Common is the fallback. For
        /// example, with entries 5→Rare and 10→Epic, level 10 gives Epic and level 15 gives Rare.
        /// </summary>
        private Core.Enum.ERarity GetChestUnlocked(int level)
        {
            Core.Enum.ERarity chestUnlock = Core.Enum.ERarity.Common;
            foreach (var entry in config.ChestUnlockLevel)
            {
                // A LevelMultiple of zero throws DivideByZeroException.
                if (level % entry.LevelMultiple == 0 && entry.ChestRarity > chestUnlock)
                {
                    chestUnlock = entry.ChestRarity;
                }
            }
            return chestUnlock;
        }

        /// <summary>
        /// Get count of ways you can pick a New Hero
        /// </summary>
        public int GetUnlockedSlotCount()
        {
            // This assumes SlotUnlockLevel is sorted ascending: the highest index whose level has
            // been reached gives the slot count.
            for (int i = config.SlotUnlockLevel.Count - 1; i >= 0; i--)
            {
                if (Level >= config.SlotUnlockLevel[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        public int IncrementBossKillCount(string name)
        {
            // Kill counts are keyed by exact, case-sensitive name; the first kill creates the
            // entry.
            var bkc = bossKilledCounts.FirstOrDefault(x => x.EntityId == name);
            if (bkc != null)
            {
                bkc.IncrementKillCount();
            }
            else
            {
                bkc = new PlayerProgressionSave.EntityKillCount(name);
                bkc.IncrementKillCount();
                bossKilledCounts.Add(bkc);
            }
            return bkc.KillCount;
        }

        /// <summary>
        /// Gets the player unlock level for a specific unlocked slot
        /// </summary>
        /// <param name="slotIndex">The unlocked slot index</param>
        public int GetUnlockLevelForSlot(int slotIndex)
        {
            // slotIndex must be within SlotUnlockLevel, or this throws.
            return config.SlotUnlockLevel[slotIndex];
        }

        /// <summary>
        /// Called when the Hero Slot Unlocked modale is shown to reset the hero unlocked count
        /// </summary>
        public void OnHeroSlotUnlockedShown()
        {
            HeroSlotToUnlock = 0;
            SaveProgression();
        }

        /// <summary>
        /// Gets the XP and level-up rewards list for the provided level
        /// </summary>
        /// <param name="level">The player level</param>
        public List<PlayerProgressionReward> GetLevelRewards(int level)
        {
            var rewards = new List<PlayerProgressionReward>(2);

            // A hero-slot reward is listed before the chest, and every level yields exactly one
            // chest.
            if (IsHeroSlotUnlocked(level))
            {
                rewards.Add(new PlayerProgressionReward(PlayerProgressionReward.EProgressionRewardType.HeroSlot));
            }
            rewards.Add(new PlayerProgressionReward(GetChestUnlocked(level)));

            return rewards;
        }

        /// <summary>
        /// Saves the progression data
        /// </summary>
        public void SaveProgression()
        {
            // When no slot is selected, the progression is not written, but SaveSelectedSlotSave
            // is still called.
            var saveModule = GameEngine.Module<Core.Interface.ISaveModule>();
            var selectedSave = saveModule.GetSelectedSlotSave();
            if (selectedSave != null)
            {
                selectedSave.PlayerProgressionSave.SaveProgression(
                    Experience, Level, HeroSlotToUnlock, BossKilledCounts);
            }
            saveModule.SaveSelectedSlotSave();
        }

        /// <summary>
        /// Called when a Save Slot is Loaded
        /// </summary>
        public void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave)
        {
            var progressionSave = slotSave.PlayerProgressionSave;

            Experience = progressionSave.Experience;
            Level = progressionSave.Level;
            HeroSlotToUnlock = progressionSave.HeroSlotToUnlock;
            // The list is shared with the save object rather than copied, so later kill increments
            // change the save data directly.
            bossKilledCounts = progressionSave.BossKilledCounts;
        }

        /// <summary>
        /// Gets In the future the next level that will contain a reward other than xp
        /// </summary>
        /// <param name="fromLevel">Start level for check</param>
        public int GetNextSignificativeRewardLevel(int fromLevel)
        {
            var level = fromLevel;
            // This never ends unless some level from fromLevel upward has a non-Common chest or a
            // slot unlock.
            while (!IsLevelHasSignificativeReward(level))
                level++;
            return level;
        }

        private bool IsLevelHasSignificativeReward(int level)
        {
            foreach (var entry in config.ChestUnlockLevel)
            {
                // A Common chest does not count as significant, matching the fallback in
                // GetChestUnlocked.
                if (level % entry.LevelMultiple == 0 && entry.ChestRarity > Core.Enum.ERarity.Common)
                {
                    return true;
                }
            }
            return IsHeroSlotUnlocked(level);
        }

    }

    public class PlayerProgressionConfig : ScriptableObject
    {
        [SerializeField] private int baseXpPerLevel = default;
        [SerializeField] private int xpPerLevelMultiplier = default;
        [SerializeField] private int levelSoftCap = default;

        [SerializeField] private List<int> slotUnlockLevel;
        [SerializeField] private List<PlayerProgressionChestEntry> chestUnlockLevel;

        public int BaseXpPerLevel => baseXpPerLevel;
        public int XpPerLevelMultiplier => xpPerLevelMultiplier;
        public int LevelSoftCap => levelSoftCap;

        /// <summary>
        /// This wraps the serialized list in a new read-only view on each access.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<int> SlotUnlockLevel => slotUnlockLevel.AsReadOnly();
        public List<PlayerProgressionChestEntry> ChestUnlockLevel => chestUnlockLevel;
    }


}

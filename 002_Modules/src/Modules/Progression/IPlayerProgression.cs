/*
 * Contract for the player's level progression. It holds experience and level, with events for
 * level-up, experience change and hero slot unlock. It answers the experience needed per level,
 * hero slot unlock levels and counts, rewards per level and the next significant reward level. It
 * also counts boss kills by name and saves or loads through a slot save.
 */
using System.Collections.Generic;
using Core.Enum;

namespace Modules.Progression
{
    public interface IPlayerProgression
    {
        event PlayerProgression.OnLevelUpEvent OnLevelUp;
        event PlayerProgression.OnXpModifiedEvent OnXpModified;
        event PlayerProgression.OnHeroSlotUnlockedEvent OnHeroSlotUnlocked;

        int Experience { get; }
        int Level { get; }
        int HeroSlotToUnlock { get; }
        void AddExperience(int amount);
        int GetRequiredExperience(int level);
        int GetUnlockedSlotCount();
        int GetUnlockLevelForSlot(int slotIndex);
        void OnHeroSlotUnlockedShown();
        List<PlayerProgressionReward> GetLevelRewards(int level);
        void SaveProgression();
        void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave);
        int GetNextSignificativeRewardLevel(int fromLevel);
        int IncrementBossKillCount(string name);
    }

}

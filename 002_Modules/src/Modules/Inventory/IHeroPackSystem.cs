/*
 * Contract for hero packs, each keyed by GenericId. It answers which packs are owned, unlocked,
 * active or still to unlock, and unlocks a pack or toggles its bonus. It also reads pack entries,
 * takes the loaded save of a slot and saves bonus activation.
 */
using System.Collections.Generic;
using Core.DataTypes;

namespace Modules.Inventory
{
    public interface IHeroPackSystem
    {
        List<GenericId> GetPackToUnlock();
        bool IsPackOwned(GenericId packId);
        bool IsPackUnlocked(GenericId packId);
        bool IsPackBonusActive(GenericId packId);
        void UnlockPack(GenericId packId);
        void ToggleHeroPackBonus(GenericId packId, bool isActive);
        HeroPackEntry GetPackEntry(GenericId packId);
        void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave);
        void SaveHeroPackBonusActivation();
    }
}

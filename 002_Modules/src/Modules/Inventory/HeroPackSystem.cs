using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Save;
using Steamworks;

namespace Modules.Inventory
{
    /// <summary>
    /// A pack is owned when its DLC is bought, which only the store can tell. Unlocking is kept per
    /// slot in the SlotSave; bonus activation is kept for every slot in the GameSave, and a bonus
    /// counts only while its pack is owned.
    /// </summary>
    public class HeroPackSystem : IHeroPackSystem
    {
        private HeroPackSystemConfig config;
        private ISaveModule saveModule;
        private HeroPackSave heroPackSave;

        /// <summary>
        /// Subscribes to slot loads itself, as no other module hands the slot save on.
        /// </summary>
        public HeroPackSystem(HeroPackSystemConfig config, InventoryModule inventoryModule)
        {
            this.config = config;
            saveModule = GameEngine.Module<ISaveModule>();
            saveModule.OnSlotLoadedEvent += OnSlotSaveLoaded;
        }

        /// <summary>
        /// Owned packs not yet unlocked in the loaded slot, in config order.
        /// </summary>
        public List<GenericId> GetPackToUnlock()
        {
            List<GenericId> toUnlock = new List<GenericId>();
            foreach (HeroPackEntry entry in config.Packs)
            {
                if (IsPackOwned(entry.PackId) && !IsPackUnlocked(entry.PackId))
                {
                    toUnlock.Add(entry.PackId);
                }
            }
            return toUnlock;
        }

        /// <summary>
        /// Asks the store; false while Steam is not running or for a pack the config lacks.
        /// </summary>
        public bool IsPackOwned(GenericId packId)
        {
            HeroPackEntry entry = GetPackEntry(packId);
            return entry != null && SteamManager.Initialized && SteamApps.BIsDlcInstalled(new AppId_t(entry.SteamAppId));
        }

        /// <summary>
        /// False while no slot is loaded.
        /// </summary>
        public bool IsPackUnlocked(GenericId packId)
        {
            return heroPackSave != null && heroPackSave.IsUnlocked(packId);
        }

        public bool IsPackBonusActive(GenericId packId)
        {
            return IsPackOwned(packId) && saveModule.GameSave.PackBonusSave.IsActive(packId);
        }

        /// <summary>
        /// Writes the slot at once; a pack not owned, or no loaded slot, changes nothing.
        /// </summary>
        public void UnlockPack(GenericId packId)
        {
            if (heroPackSave == null || !IsPackOwned(packId))
            {
                return;
            }
            heroPackSave.Unlock(packId);
            saveModule.SaveSelectedSlotSave();
        }

        /// <summary>
        /// Only marks the game save changed; SaveHeroPackBonusActivation writes it.
        /// </summary>
        public void ToggleHeroPackBonus(GenericId packId, bool isActive)
        {
            saveModule.GameSave.PackBonusSave.SetActive(packId, isActive);
        }

        public HeroPackEntry GetPackEntry(GenericId packId)
        {
            return config.Packs.Find(x => x.PackId == packId);
        }

        public void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave)
        {
            heroPackSave = slotSave != null ? slotSave.HeroPackSave : null;
        }

        public void SaveHeroPackBonusActivation()
        {
            saveModule.SaveGameSave();
        }
    }
}

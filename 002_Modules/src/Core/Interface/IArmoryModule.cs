/*
 * Armory module contract: it builds panel models for a hero, unlocks, crafts and equips items, and
 * applies stat modifiers to hero entities. It also checks crafting costs and raises events on
 * equip, unequip and unlock, each carrying the hero and item id.
 */
using System;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Modules.Armory;

namespace Core.Interface
{
    public interface IArmoryModule : IBaseModule
    {
        ArmoryEquipmentPanelModel GetArmoryEquipmentPanelModel(EHero hero, EEquipmentType type);
        ArmoryInventoryPanelModel GetArmoryInventoryPanelModel(EHero hero, IEntity heroEntity);

        /// <summary>
        /// CraftAndEquip and Equip report success as a bool.
        /// </summary>
        bool CraftAndEquip(EHero hero, EEquipmentType equipmentType, ItemId itemId);
        bool Equip(EHero hero, ItemId itemId);
        
        /// <summary>
        /// isDefaultEquipment defaults to false when the caller does not pass it.
        /// </summary>
        void Unlock(EHero hero, ItemId itemId, bool isDefaultEquipment = false);

        bool IsCraftedBetterThanEquipped(EHero hero, EEquipmentType equipmentType, ItemId itemId);

        event Action<EHero, ItemId> OnEquippedEvent;
        event Action<EHero, ItemId> OnUnequippedEvent;

        event Action<EHero, ItemId> OnUnlockedEvent;

        /// <summary>
        /// AddStatModifier is overloaded: one form takes a hero entity, the other an item id. The
        /// register variant also records the entity, and UnregisterHeroEntity is its counterpart.
        /// </summary>
        void AddStatModifier(EHero hero, IEntity entity);
        void RegisterHeroEntityAndAddStatModifier(EHero hero, IEntity entity);

        void UnregisterHeroEntity(EHero hero, IEntity entity);

        InventoryPanelModel GetInventoryPanelModel(EHero hero, IEntity heroEntity);

        void AddStatModifier(EHero hero, ItemId itemId);
        void RemoveStatModifier(EHero hero, ItemId itemId);

        bool HasEnoughCraftingItem(ItemId itemId);

        bool HasEnoughGoldToCraftItem(ItemId itemId);

        CraftingConfig CraftingConfig { get; }

        void ConsumeCraftingItemToCraftItem(ItemId itemId);

        bool IsAllUnlocked(EHero hero, ERarity rarity);

        /// <summary>
        /// countDefault chooses whether default equipment is included in the count.
        /// </summary>
        int GetCraftEquipmentCount(bool countDefault);

        List<ArmoryEquipmentModel> GetHighestCraftable(EHero hero, EEquipmentType equipmentType);
    }
}

using System.Collections.Generic;
using Core.Enum;
using UnityEngine;

namespace Modules.Armory
{
    /// <summary>
    /// This object holds the configuration for the Armory module
    /// </summary>
    public class ArmoryModuleConfig : ScriptableObject
    {
        /// <summary>
        /// The configuration holding the list of equipments categorized per hero
        /// </summary>
        [SerializeField]
        private List<ArmoryHeroConfig> heroConfig;

        /// <summary>
        /// The configuration used for crafting
        /// </summary>
        [SerializeField]
        private CraftingConfig craftingConfig;

        /// <summary>
        /// Returns the crafting configuration
        /// </summary>
        public CraftingConfig CraftingConfig => craftingConfig;

        /// <summary>
        /// Retrieves the equipments list based on the provided hero and equipment type
        /// </summary>
        public List<EquipmentData> GetEquipment(EHero hero, EEquipmentType equipmentType)
        {
            // List.Find returns the first match, so if two entries share a hero, the later ones
            // are never used.
            ArmoryHeroConfig arhc = heroConfig.Find(x => x.Hero == hero);
            if (arhc != null)
            {
                List<EquipmentPerCategory> equipments = arhc.Equipment;
                if (equipments != null)
                {
                    // Same rule as for heroes: only the first category entry with this equipment
                    // type is used.
                    EquipmentPerCategory epc = equipments.Find(x => x.EquipmentType == equipmentType);
                    if (epc != null) return epc.EquipmentData;
                }
            }

            // A fresh list is returned on every miss, so callers can add to it without touching
            // the config, but adding to a found list changes the stored data.
            return new List<EquipmentData>();
        }

        /// <summary>
        /// Retrieves the default equipped item based on the provided hero and equipment type
        /// </summary>
        public EquipmentData GetDefaultEquipped(EHero hero, EEquipmentType equipmentType)
        {
            ArmoryHeroConfig arhc = heroConfig.Find(x => x.Hero == hero);
            if (arhc != null)
            {
                List<EquipmentPerCategory> equipments = arhc.DefaultEquipped;
                if (equipments != null)
                {
                    EquipmentPerCategory epc = equipments.Find(x => x.EquipmentType == equipmentType);
                    // Only the first entry of the category counts as the default; an empty or null
                    // first entry gives null, and any later entries are ignored.
                    if (epc != null && epc.EquipmentData.Count > 0 && epc.EquipmentData[0] != null)
                        return epc.EquipmentData[0];
                }
            }

            // Null means no default is configured, so callers must null-check rather than expect
            // an item.
            return null;
        }
    }
}

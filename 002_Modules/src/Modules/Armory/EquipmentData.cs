using System.Collections.Generic;
using Modules.AlbeTiaStats;
using Modules.Inventory;
using UnityEngine;

namespace Modules.Armory
{
    /// <summary>
    /// An item a hero can craft in the armory and equip in one slot of its type; while equipped its
    /// stat modifiers and on-equip effects go to the hero.
    /// </summary>
    public class EquipmentData : ItemData
    {
        [SerializeField] private EEquipmentType equipmentType = default;

        /// <summary>
        /// Null for an item that needs nothing to be crafted, such as default gear.
        /// </summary>
        [SerializeField] private Recipe recipe = default;

        [SerializeField] [LocId] private string enhancementLvlLocId = default;

        [SerializeField] [LocId] private string bonusDescriptionLocId = default;

        [SerializeField] private List<StatModifierInfo> statModifiers = new List<StatModifierInfo>();

        [SerializeField] private List<Modules.Effect.BaseEffect> onEquipEffects = new List<Modules.Effect.BaseEffect>();

        public EEquipmentType EquipmentType => equipmentType;

        public Recipe Recipe => recipe;

        public string EnhancementLvlLocId => enhancementLvlLocId;

        public string BonusDescriptionLocId => bonusDescriptionLocId;

        public List<StatModifierInfo> StatModifiers => statModifiers;

        public List<Modules.Effect.BaseEffect> OnEquipEffects => onEquipEffects;
    }
}

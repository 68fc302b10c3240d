/*
 * Inspector-authored asset describing one item: its id, localization terms, icon, prefab, rarity,
 * target inventory, behaviour flags and cost, all exposed read-only. Some classifications are
 * derived from the type field rather than stored. Quest status follows either the flag or the
 * type, while crafting and currency status follow the type alone.
 */
using System;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Modules.AttackSpell;
using Modules.AlbeTiaStats;
using UnityEngine;

namespace Modules.Inventory
{
    public class ItemData : ScriptableObject
    {
        [SerializeField] private ItemId id = default;

        [SerializeField] private string analyticId = default;

        [SerializeField] [LocId] private string nameLocId = default;

        [SerializeField] [LocId] private string descriptionLocId = default;
        
        [SerializeField] [LocId] private string effectLocId = default;

        [SerializeField] [IdFromDatabase(typeof(AttackSpellId))]
        private AttackSpellId attackSpellId = default;

        [SerializeField] private EItemType type = default;

        [SerializeField] private GameObject itemPrefab = default;

        [SerializeField] [IdFromDatabase(typeof(IconId))] 
        private IconId iconId = default;

        [SerializeField] private ERarity rarity = default;

        /// <summary>
        /// Which inventory kind the item is routed to. It is exposed under the name
        /// InventoryTargetType.
        /// </summary>
        [SerializeField] private EInventoryType inventoryDestination = default;

        /// <summary>
        /// This flag is only one of two ways an item counts as a quest item, because IsQuestItem is
        /// also true for the Quest type.
        /// </summary>
        [SerializeField] private bool isQuestItem = default;

        [Header("Item Properties")] [SerializeField]
        private bool isStackable = default;

        [SerializeField] private bool isUsable = default;

        [SerializeField] private bool isConsumable = default;

        [SerializeField] private bool isBundle = default;

        [SerializeField] private bool isScrapable = default;

        [SerializeField] private bool isUnique = default;

        [SerializeField] private bool useImmediately = default;

        [SerializeField] private bool usePowerTooltip = default;

        [Header("Cost")] [SerializeField] private AttackSpellCost cost = default;

        public ItemId Id => id;

        public string AnalyticId => analyticId;

        public string DescriptionLocId => descriptionLocId;

        public string EffectLocId => effectLocId;

        public EItemType Type => type;

        public GameObject ItemPrefab => itemPrefab;

        public IconId IconId => iconId;

        public ERarity Rarity => rarity;

        public string NameLocId => nameLocId;

        public EInventoryType InventoryTargetType => inventoryDestination;

        /// <summary>
        /// True when the flag is ticked or the type is Quest, so clearing the flag does not demote
        /// a Quest-typed item.
        /// </summary>
        public bool IsQuestItem => isQuestItem || type == EItemType.Quest;

        public bool IsStackable => isStackable;

        /// <summary>
        /// Unlike IsQuestItem, this property and IsCurrency have no backing flag and depend on the
        /// type alone.
        /// </summary>
        public bool IsCraftingMaterial => type == EItemType.Crafting;

        public bool IsCurrency => type == EItemType.Currency;

        public bool IsConsumable => isConsumable;

        public bool IsBundle => isBundle;

        public bool IsScrapable => isScrapable;

        public bool IsUsable => isUsable;

        public AttackSpellId AttackSpellId => attackSpellId;

        public bool IsUnique => isUnique;

        public AttackSpellCost Cost => cost;

        public bool UseImmediately => useImmediately;

        public bool UsePowerTooltip => usePowerTooltip;
    }
}

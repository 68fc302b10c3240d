/*
 * Tracks which equipment each hero has unlocked and equipped, crafts new equipment from inventory
 * materials, and applies the equipped items' stat modifiers and on-equip effects to the hero
 * entities registered for each hero. Initialization loads the module config, builds default
 * equipment for every hero, and subscribes to slot loads, which replace the in-memory state with
 * the saved one and repair heroes that have a type with nothing equipped. Every unlock or equip
 * writes the whole equipment map back into the selected save slot. Crafting checks materials,
 * consumes them, unlocks the item, and equips it when it ranks above the current item in the
 * config order. Per-entity records of the modifier ids handed out by each entity let an unequip
 * remove exactly the modifiers its item added.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AlbeTiaStats;
using Modules.Inventory;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Modules.Armory
{
    /// <summary>
    /// Owns the per-hero equipment state and the registry of hero entities; other modules read it
    /// through panel models and listen to its equip, unequip and unlock events.
    /// </summary>
    public class ArmoryModule : BaseModule, IArmoryModule
    {
        //Config
        IAssetRequest<ArmoryModuleConfig> configRequest;

        /// <summary>
        /// Needed by every default-equipment and equipment-list lookup, so nothing that queries
        /// equipment should run before initialization has assigned it.
        /// </summary>
        ArmoryModuleConfig config;
        /// <summary>
        /// One entry per hero except None once defaults are set; indexed directly by Unlock, Equip
        /// and the model builders, which throw for a hero with no entry.
        /// </summary>
        private Dictionary<EHero, HeroEquipment> heroEquipment = new Dictionary<EHero, HeroEquipment>();
        IInventoryModule inventoryModule;

        /// <summary>
        /// Each event starts with a no-op handler, so raising it needs no null check even when
        /// nothing has subscribed.
        /// </summary>
        public    event Action<EHero, ItemId> OnEquippedEvent = new Action<EHero, ItemId>((a, b) => { });
        public    event Action<EHero, ItemId> OnUnequippedEvent = new Action<EHero, ItemId>((a, b) => { });
        public    event Action<EHero, ItemId> OnUnlockedEvent = new Action<EHero, ItemId>((a, b) => { });

        /// <summary>
        /// One record per registered hero and entity pair, holding the modifier ids that entity
        /// returned for each equipped item.
        /// </summary>
        private List<ArmoryHeroEntityModifiers> modifiers = new List<ArmoryHeroEntityModifiers>();
        private ISaveModule saveModule;

        /// <summary>
        /// Reads through the loaded config, so it is only valid after initialization.
        /// </summary>
        public CraftingConfig CraftingConfig { get { return config.CraftingConfig; } }

        public ArmoryModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
        {
        }

        /// <summary>
        /// Runs as a coroutine: waits on the config asset, resolves the inventory and save modules,
        /// then builds defaults so a fresh game has equipment before any slot is loaded.
        /// </summary>
        protected override IEnumerator Initialize_Internal()
        {
            configRequest = AssetBundleModule.GetAsset<ArmoryModuleConfig>(moduleConfigPath);
            yield return configRequest;
            config = configRequest.Asset;

            inventoryModule = GameEngine.Module<IInventoryModule>();
            saveModule = GameEngine.Module<ISaveModule>();
            // From here on each slot load replaces heroEquipment wholesale via OnSlotSaveLoaded.
            saveModule.OnSlotLoadedEvent += OnSlotSaveLoaded;

            SetDefaultEquipment();
        }

        /// <summary>
        /// Swaps in the saved equipment map, then makes sure every hero except None exists and has
        /// something equipped for every type except NONE.
        /// </summary>
        void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave)
        {
            heroEquipment = slotSave.ArmorySave.LoadEquipment();
            
            foreach (EHero hero in Enum.GetValues(typeof(EHero)))
            {
                if (hero == EHero.None)
                {
                    continue;
                }
                // Heroes missing from the save get full defaults; present heroes are only reset if
                // some type has no equipped item.
                if (heroEquipment.ContainsKey(hero))
                {
                    foreach (EEquipmentType eEquipmentType in Enum.GetValues(typeof(EEquipmentType)))
                    {
                        if (eEquipmentType != EEquipmentType.NONE)
                        {
                            ItemId itemId = heroEquipment[hero].GetEquipped(eEquipmentType);
                            // One empty type is enough to reset the whole hero to defaults, but
                            // the unlocked list is captured first and re-added so crafted items
                            // survive the reset; the break then stops checking the remaining types
                            // for this hero.
                            if (itemId == null)
                            {
                                //Save Crafted Eq
                                List<ItemId> allUnlocked = heroEquipment[hero].GetAllUnlocked();

                                //Set to default
                                SetDefaultEquipment(hero);

                                //Add previously unlocked items again
                                foreach (ItemId unlockItem in allUnlocked)
                                {
                                    heroEquipment[hero].AddUnlockedEquipement(unlockItem);
                                }

                                break;
                            }
                        }
                    }
                }
                else
                {
                    SetDefaultEquipment(hero);
                }
            }
        }

        /// <summary>
        /// Writes the full equipment map into the selected slot when one exists and then asks the
        /// save module to persist the selected slot in either case.
        /// </summary>
        private void SaveArmory()
        {
            SlotSave selectedSpot = saveModule.GetSelectedSlotSave();
            if (selectedSpot != null)
            {
                selectedSpot.ArmorySave.SaveEquipment(heroEquipment);
            }
            saveModule.SaveSelectedSlotSave();
        }

        /// <summary>
        /// Creates the hero's entry if needed and, for every type except NONE that has a configured
        /// default, unlocks and equips it. Unlock must come first because Equip does nothing for
        /// items that are not unlocked; isDefaultEquipment suppresses the unlock event and
        /// analytics. Each Unlock and Equip also saves.
        /// </summary>
        private void SetDefaultEquipment(EHero hero)
        {
            if (!heroEquipment.ContainsKey(hero))
            {
                heroEquipment.Add(hero, new HeroEquipment());
            }
            foreach (EEquipmentType e in Enum.GetValues(typeof(EEquipmentType)))
            {
                if (e != EEquipmentType.NONE)
                {
                    EquipmentData defaultEquipment = config.GetDefaultEquipped(hero, e);
                    if (defaultEquipment != null)
                    {
                        Unlock(hero, defaultEquipment.Id,true);
                        Equip(hero, defaultEquipment.Id);
                    }
                }
            }
        }
        /// <summary>
        /// Discards all current equipment, including crafted unlocks, and rebuilds defaults for
        /// every hero except None.
        /// </summary>
        public void SetDefaultEquipment()
        {
            heroEquipment.Clear();
            foreach(EHero e in Enum.GetValues(typeof(EHero)))
            {
                if(e == EHero.None)
                {
                    continue;
                }
                SetDefaultEquipment(e);
            }
        }

        public List<EquipmentData> GetEquipmentsData(EHero hero, EEquipmentType type)
        {
            return config.GetEquipment(hero, type);
        }

        /// <summary>
        /// Walks every equipment type value and keeps the entries whose rarity matches; the result
        /// is ordered by type, then by config order within each type.
        /// </summary>
        public List<EquipmentData> GetEquipementsData(EHero hero, ERarity rarity)
        {
            List<EquipmentData> result = new List<EquipmentData>();
            foreach(EEquipmentType e in Enum.GetValues(typeof(EEquipmentType)))
            {
                List<EquipmentData> list = GetEquipmentsData(hero, e);
                result.AddRange( list.FindAll((x)=> { return x.Rarity == rarity; })); 
            }
            return result;
        }

        /// <summary>
        /// Returns null when the item is not among the configured equipment for that hero and type.
        /// </summary>
        public EquipmentData GetEquipmentData(EHero hero, EEquipmentType type, ItemId item)
        {
            List<EquipmentData> datas = GetEquipmentsData(hero, type);
            EquipmentData equipmentData = datas.Find(x => x.Id == item);
            return equipmentData;
        }

        /// <summary>
        /// False for a hero with no entry as well as for an item not unlocked.
        /// </summary>
        public bool IsUnlocked(EHero hero, ItemId itemId)
        {
            if(heroEquipment.ContainsKey(hero))
            {
                return heroEquipment[hero].IsUnlocked(itemId);
            }
            return false;
        }

        /// <summary>
        /// Sums unlocked counts over all heroes in the map. Example without defaults: a hero with 6
        /// unlocked items adds 6 - 4 = 2.
        /// </summary>
        public int GetCraftEquipmentCount(bool countDefault)
        {
            int crafteqs = 0;
            foreach (KeyValuePair<EHero, HeroEquipment> pair in heroEquipment)
            {
                if (countDefault)
                {
                    crafteqs += pair.Value.GetAllUnlocked().Count;
                }
                else
                {
                    //Excpet the 4 default weapon
                    crafteqs += (pair.Value.GetAllUnlocked().Count - 4);
                }
            }
            return crafteqs;
        }

        /// <summary>
        /// Resolves the recipe from the item data in the inventory module; null when the item is
        /// not equipment or has no recipe.
        /// </summary>
        public Recipe GetRecipe(EHero hero, ItemId itemId)
        {
            ItemData data = inventoryModule.GetItemData(itemId);
            if(data is EquipmentData)
            {
                EquipmentData equipmentData = (EquipmentData)data;
                return equipmentData.Recipe;

            }
            return null;
        }

        /// <summary>
        /// Never returns null: an item with no recipe yields a new empty list.
        /// </summary>
        public List<RecipeRequirement> GetRecipeItemsRequirement(EHero hero, ItemId itemId)
        {
            Recipe recipe = GetRecipe(hero,itemId);
            if(recipe != null)
            {
                return recipe.Requirements;
            }
            return new List<RecipeRequirement>();
        }

        /// <summary>
        /// For each type (or just the requested one), scans the non-default equipment in config
        /// order. A craftable item becomes the candidate, and any later unlocked item clears it, so
        /// the winner is the last craftable item after the last unlocked one. Example: [A unlocked,
        /// B craftable, C craftable, D short on materials] gives C; [B craftable, C unlocked] gives
        /// nothing for that type.
        /// </summary>
        public List<ArmoryEquipmentModel> GetHighestCraftable(EHero hero, EEquipmentType equipmentType = EEquipmentType.NONE)
        {
            List<ArmoryEquipmentModel> result = new List<ArmoryEquipmentModel>();
            foreach(EEquipmentType e in Enum.GetValues(typeof(EEquipmentType)))
            {
                if(equipmentType != EEquipmentType.NONE && e != equipmentType)
                {
                    continue;
                }

                ArmoryEquipmentPanelModel armoryEquipmentPanelModel = GetArmoryEquipmentPanelModel(hero, e);
                ArmoryEquipmentModel canBeCraftedEquipment = null;

                foreach (ArmoryEquipmentModel armoryEquipmentModel in armoryEquipmentPanelModel.equipments)
                {
                    if (!armoryEquipmentModel.isUnlocked)
                    {
                        //Can be crafted
                        if (HasEnoughCraftingItem(armoryEquipmentModel.itemId) && HasEnoughGoldToCraftItem(armoryEquipmentModel.itemId))
                        {
                            canBeCraftedEquipment = armoryEquipmentModel;
                        }
                    }
                    else
                    {
                        //Already Crafted
                        canBeCraftedEquipment = null;
                    }
                }

                if(canBeCraftedEquipment != null)
                {
                    result.Add(canBeCraftedEquipment);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds one model per configured item; the item matching the configured default is stored
        /// apart in defaultEquipment, and all others go to equipments in config order, which
        /// ranking by index in IsCraftedBetterThanEquipped and GetHighestCraftable relies on.
        /// </summary>
        public ArmoryEquipmentPanelModel GetArmoryEquipmentPanelModel(EHero hero, EEquipmentType type)
        {
            List<EquipmentData> datas = GetEquipmentsData(hero, type);

            ArmoryEquipmentPanelModel armoryEquipmentPanelModel = new ArmoryEquipmentPanelModel();
            armoryEquipmentPanelModel.equipments = new List<ArmoryEquipmentModel>();

            foreach (EquipmentData equipmentData in datas)
            {
                ArmoryEquipmentModel armoryEquipmentModel = GetArmoryEquipmentModel(hero, type, equipmentData);

                if (armoryEquipmentModel != null)
                {
                    if (armoryEquipmentModel.isDefault)
                    {
                        armoryEquipmentPanelModel.defaultEquipment = armoryEquipmentModel;
                    }
                    else
                    {
                        armoryEquipmentPanelModel.equipments.Add(armoryEquipmentModel);
                    }
                }
            }

            return armoryEquipmentPanelModel;
        }

        /// <summary>
        /// Lists the hero's own inventory (not the player inventory used for crafting) and tags
        /// each item model with the given entity as owner.
        /// </summary>
        public ArmoryInventoryPanelModel GetArmoryInventoryPanelModel(EHero hero, IEntity heroEntity)
        {

            IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
            var inventoryId = inventoryModule.GetHeroInventoryId(hero);

            ArmoryInventoryPanelModel invModel = new ArmoryInventoryPanelModel();
            invModel.inventoryId = inventoryId;
            invModel.hero = hero;
            invModel.heroEntity = heroEntity;
            var items = inventoryModule.GetItemsInInventory(inventoryId);
            List<ArmoryItemModel> itemModels = new List<ArmoryItemModel>();

            foreach (var item in items)
            {
                ArmoryItemModel armoryItemModel = new ArmoryItemModel();
                armoryItemModel.inventoryId = inventoryId;
                armoryItemModel.itemData = item.ItemData;
                armoryItemModel.quantity = item.Quantity;
                armoryItemModel.owner = heroEntity;
                itemModels.Add(armoryItemModel);
            }
            invModel.itemModels = itemModels;
            return invModel;
        }

        /// <summary>
        /// Builds the armory model and copies its inventory id and item list into the generic panel
        /// model; the item list object is shared, not copied.
        /// </summary>
        public InventoryPanelModel GetInventoryPanelModel(EHero hero, IEntity heroEntity)
        {

            ArmoryInventoryPanelModel armoryInventoryPanelModel = GetArmoryInventoryPanelModel(hero, heroEntity);
            InventoryPanelModel inventoryPanelModel = new InventoryPanelModel()
            {
                hero = hero,
                inventoryId = armoryInventoryPanelModel.inventoryId,
                itemModels = armoryInventoryPanelModel.itemModels
            };
            
            return inventoryPanelModel;
        }

        /// <summary>
        /// Returns null for null equipment. Needs a configured default for the type and an entry
        /// for the hero, since both are dereferenced while filling the model.
        /// </summary>
        public ArmoryEquipmentModel GetArmoryEquipmentModel(EHero hero, EEquipmentType type, EquipmentData equipment)
        {
            if (equipment != null)
            {
                ArmoryEquipmentModel armoryEquipmentModel = new ArmoryEquipmentModel()
                {
                    itemId = equipment.Id,
                    hero = hero,
                    icon = equipment.IconId,
                    enhancementLvlLocId = equipment.EnhancementLvlLocId,
                    isDefault = equipment.Id == config.GetDefaultEquipped(hero, type).Id,
                    isEquipped = heroEquipment[hero].IsEquipped(equipment),
                    isUnlocked = heroEquipment[hero].IsUnlocked(equipment),
                    itemDescription = equipment.DescriptionLocId,
                    itemName = equipment.NameLocId,
                    rarity = ItemUtil.GetItemRarityStringInColor(equipment.Rarity),
                    powerType = equipment.BonusDescriptionLocId,
                    recipe = equipment.Recipe,
                };

                return armoryEquipmentModel;
            }
            return null;
        }

        /// <summary>
        /// Checks the player inventory. Example: needing 3 with 5 held returns true; with 2 held it
        /// returns false.
        /// </summary>
        public bool HasEnoughItem(ItemId itemId, int qnt)
        {
            int inInventoryQnt = inventoryModule.GetQuantity(itemId, inventoryModule.GetPlayerInventoryId());
            return inInventoryQnt >= qnt;
        }

        /// <summary>
        /// False when the item is not equipment; true for equipment without a recipe. Otherwise
        /// stops at the first requirement the player inventory cannot cover.
        /// </summary>
        public bool HasEnoughCraftingItem(ItemId itemId)
        {
            ItemData data = inventoryModule.GetItemData(itemId);
            if (data is EquipmentData)
            {
                EquipmentData equipmentData = (EquipmentData)data;
                Recipe recipe = equipmentData.Recipe;
                if (recipe != null)
                {
                    foreach (RecipeRequirement recipeRequirement in recipe.Requirements)
                    {
                        if (!HasEnoughItem(recipeRequirement.CraftItemId, recipeRequirement.Quantity)) //gold is also in thhe inv
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the player's gold with the crafting cost for the item's rarity at the
        /// auto-success percent. Example: with a cost of 500, holding 400 gold gives false.
        /// </summary>
        public bool HasEnoughGoldToCraftItem(ItemId itemId)
        {
            ItemData data = inventoryModule.GetItemData(itemId);
            if (data is EquipmentData)
            {
                int inInventoryQnt = inventoryModule.GetQuantity(new ItemId("Gold"), inventoryModule.GetPlayerInventoryId());
                CraftingCost autoSucessCost = CraftingConfig.GetCostForPercent(data.Rarity, CraftingConfig.AutoSuccesPercent);
                return inInventoryQnt >= autoSucessCost.Cost;
            }
            return false;
        }

        /// <summary>
        /// Checks materials only, not gold. Already unlocked items are rejected before anything is
        /// consumed. On success the materials are removed, the item is unlocked (saving, raising
        /// the unlock event and analytics), and it is equipped only if it ranks above the current
        /// item.
        /// </summary>
        public bool CraftAndEquip(EHero hero, EEquipmentType equipmentType,ItemId itemId)
        {
            if (HasEnoughCraftingItem(itemId))
            {
                if (IsUnlocked(hero, itemId))
                {
                    return false;
                }

                //Craft
                ConsumeCraftingItemToCraftItem(itemId);
                Unlock(hero, itemId);

                if (IsCraftedBetterThanEquipped(hero, equipmentType, itemId))
                {
                    Equip(hero, itemId);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns on the first type that passes the filter. Ranking is the index in the
        /// non-default list: equippedIndex stays Int32.MinValue when the equipped item is the
        /// default (kept out of that list), so any crafted item wins. Example: equipped at index 1
        /// and crafted at index 3 gives 3 &gt; 1, true. An item absent from the list counts as
        /// index 0.
        /// </summary>
        public bool IsCraftedBetterThanEquipped(EHero hero, EEquipmentType equipmentType, ItemId itemId)
        {
            foreach (EEquipmentType eEqType in Enum.GetValues(typeof(EEquipmentType)))
            {
                if (equipmentType != EEquipmentType.NONE && eEqType != equipmentType)
                {
                    continue;
                }

                ArmoryEquipmentPanelModel armoryEquipmentPanelModel = GetArmoryEquipmentPanelModel(hero, eEqType);
                int equippedIndex = Int32.MinValue;
                int currentEqIndex = 0;
                for (int i = 0; i < armoryEquipmentPanelModel.equipments.Count; i++)
                {
                    if(armoryEquipmentPanelModel.equipments[i].itemId == itemId)
                    {
                        currentEqIndex = i;
                    }

                    if (armoryEquipmentPanelModel.equipments[i].isEquipped)
                    {
                        equippedIndex = i;
                    }
                }
                return currentEqIndex > equippedIndex;
            }
            return false;
        }

        /// <summary>
        /// Requires an existing entry for the hero. The save happens before listeners are told;
        /// default unlocks skip the event and analytics.
        /// </summary>
        public void Unlock(EHero hero, ItemId itemId,bool isDefaultEquipment = false)
        {
            heroEquipment[hero].AddUnlockedEquipement(itemId);
            SaveArmory();

            if(!isDefaultEquipment)
            {
                OnUnlockedEvent(hero, itemId);
                AnalyticsManager.CraftCompleted(itemId.ToString());
            }
        }

        /// <summary>
        /// Only acts on unlocked equipment. The previous item of the same type is removed and its
        /// modifiers stripped before the new one is added, which keeps at most one equipped item
        /// per type. prevEquippedItemId is null when nothing of that type was equipped, and the
        /// unequip event is still raised with it.
        /// </summary>
        public bool Equip(EHero hero, ItemId itemId)
        {
            ItemData data = inventoryModule.GetItemData(itemId);
            if(data is EquipmentData)
            {
                EquipmentData equipmentData = (data as EquipmentData);
                ItemId prevEquippedItemId = heroEquipment[hero].GetEquipped(equipmentData.EquipmentType);
                if(heroEquipment[hero].IsUnlocked(itemId))
                {
                    //Remove from Equipped  (d)
                    heroEquipment[hero].RemoveEquipped(prevEquippedItemId);
                    RemoveStatModifier(hero, prevEquippedItemId);
                    OnUnequippedEvent(hero, prevEquippedItemId);

                    //Add to Equipped  (j)
                    heroEquipment[hero].AddEquipped(itemId);
                    AddStatModifier(hero, itemId);
 
                    SaveArmory();
                    OnEquippedEvent(hero, itemId);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adding the record before applying modifiers lets AddStatModifier find it and track the
        /// returned modifier ids. Registering the same pair twice is ignored, so modifiers are not
        /// applied twice.
        /// </summary>
        public void RegisterHeroEntityAndAddStatModifier(EHero hero, IEntity entity)
        {
            if(IsRegistered(hero, entity))
            {
                return;
            }

            ArmoryHeroEntityModifiers heroEntityModifiers = new ArmoryHeroEntityModifiers(hero, entity);
            modifiers.Add(heroEntityModifiers);
            AddStatModifier(hero, entity);
        }
        
        private bool IsRegistered(EHero hero, IEntity entity)
        {
            return modifiers.Find(x => (x.Hero == hero && x.Entity == entity)) != null;
        }
        /// <summary>
        /// Drops only the tracking record; modifiers already added to the entity are not removed
        /// here.
        /// </summary>
        public void UnregisterHeroEntity(EHero hero, IEntity entity)
        {
            ArmoryHeroEntityModifiers heroEntityModifiers = modifiers.Find(x => (x.Hero == hero && x.Entity == entity));
            if(heroEntityModifiers != null)
            {
                modifiers.Remove(heroEntityModifiers);
            }
        }

        /// <summary>
        /// Returns true when no equipment of that rarity exists for the hero.
        /// </summary>
        public bool IsAllUnlocked(EHero hero, ERarity rarity)
        {
            List<EquipmentData> eqds = GetEquipementsData(hero, rarity);
            foreach(EquipmentData eqd in eqds)
            {
                if(!IsUnlocked(hero, eqd.Id))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Applies everything the hero currently wears to one entity: armory items plus the hero's
        /// items equipped through the inventory module. GetAllEquipped returns a copy, so appending
        /// accessories does not alter the stored list. Items that do not resolve to equipment data
        /// are skipped.
        /// </summary>
        public void AddStatModifier(EHero hero, IEntity entity)
        {
            if (entity == null)
            {
                return;
            }

            IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
            ArmoryHeroEntityModifiers heroEntityModifiers = modifiers.Find(x => (x.Hero == hero && x.Entity == entity));
            List<ItemId> itemIds = heroEquipment[hero].GetAllEquipped();
            List<ItemId> accesories = inventoryModule.GetEquipped(hero);
            itemIds.AddRange(accesories);

            List<EquipmentData> equipementData = GetEquipmentsData(itemIds);
            foreach (EquipmentData eqData in equipementData)
            {
                //Add Effect Add Modifier to Entity
                foreach (StatModifierInfo statModInfo in eqData.StatModifiers)
                {
                    StatModifier mod = statModInfo.Modifier;
                    // Each modifier is rebuilt with the item id as its source id; the id returned
                    // by the entity is recorded so RemoveStatModifier can undo exactly this
                    // modifier.
                    StatModifierId statModifierId = entity.AddModifier(statModInfo.Stat, new StatModifier(new GenericId(eqData.Id.ToString()), mod.ModifierValue, mod.Stackable, mod.IsRegen, mod.Type, mod.Target));
                    if (heroEntityModifiers != null)
                    {
                        heroEntityModifiers.AddStatModifierId(eqData.Id, statModifierId);
                    }
                }

                foreach (Modules.Effect.BaseEffect eff in eqData.OnEquipEffects)
                {
                    // On-equip effects run as coroutines with the entity as both source and target
                    // and a fixed hit result.
                    StartCoroutine(eff.PerformEffect(new Modules.Effect.BaseEffectArgs(entity, entity, 0, new DiceRoller.DiceRollResult(0, EHitResult.Hit), null)));
                }
            }            
        }

        /// <summary>
        /// Keeps the input order and skips ids that are not equipment.
        /// </summary>
        private List<EquipmentData> GetEquipmentsData(List<ItemId> itemIds)
        {
            List<EquipmentData> result = new List<EquipmentData>();
            foreach (ItemId itemId in itemIds)
            {
                EquipmentData itemData = GetEquipmentData(itemId);
                if (itemData != null)
                {
                    result.Add(itemData);
                }
            }
            return result;
        }

        private EquipmentData GetEquipmentData(ItemId itemId)
        {
            ItemData itemData = inventoryModule.GetItemData(itemId);
            EquipmentData equipmentData = itemData as EquipmentData;
            return equipmentData;
        }

        /// <summary>
        /// Applies one item's modifiers and effects to every registered entity of the hero,
        /// skipping null or destroyed entities, and records each returned modifier id. The item
        /// must resolve to equipment data.
        /// </summary>
        public void AddStatModifier(EHero hero, ItemId itemId)
        {
            List<ArmoryHeroEntityModifiers> heroEntityModifiers = modifiers.FindAll(x => x.Hero == hero);

            EquipmentData eqData = inventoryModule.GetItemData(itemId) as EquipmentData;
            List<StatModifierInfo> statModifierInfos = eqData.StatModifiers;
            List<Modules.Effect.BaseEffect> onEquipEffects = eqData.OnEquipEffects;

            foreach (ArmoryHeroEntityModifiers heroEntity in heroEntityModifiers)
            {
                if(heroEntity.Entity == null || ( heroEntity.Entity as Modules.Character.BaseHero).IsDestroyed)
                {
                    continue;
                }
                foreach (StatModifierInfo statModInfo in statModifierInfos)
                {
                    StatModifier mod = statModInfo.Modifier;
                    StatModifierId statModifierId = heroEntity.Entity.AddModifier(statModInfo.Stat, new StatModifier(new GenericId(itemId.ToString()), mod.ModifierValue, mod.Stackable, mod.IsRegen, mod.Type, mod.Target));
                    heroEntity.AddStatModifierId(itemId, statModifierId);
                }

                foreach (Modules.Effect.BaseEffect eff in eqData.OnEquipEffects)
                {
                    StartCoroutine(eff.PerformEffect(new Modules.Effect.BaseEffectArgs(heroEntity.Entity, heroEntity.Entity, 0, new DiceRoller.DiceRollResult(0, EHitResult.Hit), null)));
                }
            }
        }

        /// <summary>
        /// For every registered entity of the hero, removes the modifier ids recorded for the item
        /// and then clears that record, so a second call finds nothing to remove.
        /// </summary>
        public void RemoveStatModifier(EHero hero, ItemId itemId)
        {
            List<ArmoryHeroEntityModifiers> heroEntityModifiers = modifiers.FindAll(x => x.Hero == hero);
            foreach (ArmoryHeroEntityModifiers heroEntity in heroEntityModifiers)
            {
                List<StatModifierId> statModifierIds = heroEntity.GetModifiers(itemId);
                foreach (StatModifierId statModifierId in statModifierIds)
                {
                    heroEntity.Entity.RemoveModifier(statModifierId);
                }
                heroEntity.RemoveAllStatModifier(itemId);
            }
        }

        public Recipe GetItemRecipe(ItemId itemId)
        {
            ItemData data = inventoryModule.GetItemData(itemId);
            if(data is EquipmentData)
            {
                return (data as EquipmentData).Recipe;
            }
            return null;
        }

        /// <summary>
        /// Removes each requirement's quantity from the player inventory and reports material use
        /// to analytics. Each requirement item is expected to resolve to CraftingItemData, since
        /// its crafting type is read for analytics.
        /// </summary>
        public void ConsumeCraftingItemToCraftItem(ItemId itemId)
        {
            Recipe recipe = GetItemRecipe(itemId);
            if(recipe != null)
            {
                foreach(RecipeRequirement recipeRequirement in recipe.Requirements)
                {
                    ItemData data = inventoryModule.GetItemData(recipeRequirement.CraftItemId);
                    AnalyticsManager.UseMatsForCrafting(data.Rarity, (data as CraftingItemData).CraftingItemType, recipeRequirement.Quantity);
                    inventoryModule.RemoveItemFromInventory(recipeRequirement.CraftItemId, inventoryModule.GetPlayerInventoryId(), recipeRequirement.Quantity, false);
                }
            }
        }
    }

    /// <summary>
    /// Ties one registered entity to its hero and remembers, per item, which modifier ids that
    /// entity returned when the item's modifiers were added.
    /// </summary>
    public class ArmoryHeroEntityModifiers
    {
        private EHero hero; public EHero Hero { get { return hero; } }
        private IEntity entity; public IEntity Entity { get { return entity; } }
        private Dictionary<ItemId, List<StatModifierId>> modifiersByItemId = new Dictionary<ItemId, List<StatModifierId>>();
        public ArmoryHeroEntityModifiers(EHero hero,IEntity entity)
        {
            this.hero = hero;
            this.entity = entity;
        }

        public List<StatModifierId> GetModifiers(ItemId itemId)
        {
            if(modifiersByItemId.ContainsKey(itemId))
            {
                // Returns a copy so callers can remove modifiers while this record is being
                // changed.
                return new List<StatModifierId>(modifiersByItemId[itemId]);
            }            
            return new List<StatModifierId>();
        }

        /// <summary>
        /// Creates the list on the first modifier for an item and appends afterwards; an item with
        /// several stat modifiers ends up with several ids.
        /// </summary>
        public void AddStatModifierId(ItemId itemId, StatModifierId modifierId)
        {
            List<StatModifierId> statModifiers = null;
            if (!modifiersByItemId.ContainsKey(itemId))
            {
                statModifiers = new List<StatModifierId>();
                modifiersByItemId[itemId] = statModifiers;
            }
            else
            {
                statModifiers = modifiersByItemId[itemId];
            }
            statModifiers.Add(modifierId);
        }

        public void RemoveAllStatModifier(ItemId itemId)
        {
            if(modifiersByItemId.ContainsKey(itemId))
            {
                modifiersByItemId.Remove(itemId);
            }
        }
    }


    /// <summary>
    /// Per-hero unlocked and equipped item ids, persisted through the armory save. Both lists
    /// reject duplicates when added through their methods.
    /// </summary>
    [Serializable]
    public class HeroEquipment
    {
        List<ItemId> unlockedEquipment = new List<ItemId>();
        List<ItemId> equipped = new List<ItemId>();

        public HeroEquipment()
        {

        }
        /// <summary>
        /// Copies both lists so the caller's lists and this instance do not share state.
        /// </summary>
        public HeroEquipment(List<ItemId> unlocked, List<ItemId> equipped)
        {
            this.unlockedEquipment  = new List<ItemId>(unlocked);
            this.equipped = new List<ItemId>(equipped);
        }

        public void AddUnlockedEquipement(ItemId itemId)
        {
            if (!unlockedEquipment.Contains(itemId))
            {
                unlockedEquipment.Add(itemId);
            }
        }

        public void AddEquipped(ItemId itemId)
        {
            if (!equipped.Contains(itemId))
            {
                equipped.Add(itemId);
            }
        }

        /// <summary>
        /// Returns false for a null id or an item that is not equipped.
        /// </summary>
        public bool RemoveEquipped(ItemId itemId)
        {
            if(itemId == null)
            {
                return false;
            }

            if (equipped.Contains(itemId))
            {
                equipped.Remove(itemId);
                return true;
            }
            return false;
        }

        public bool IsUnlocked(ItemId itemId)
        {
            if(itemId == null)
            {
                return false;
            }
            return unlockedEquipment.Contains(itemId);
        }

        public bool IsUnlocked(EquipmentData equipment)
        {
            if (equipped == null)
            {
                return false;
            }
            return IsUnlocked(equipment.Id);
        }
        public bool IsEquipped(ItemId itemId)
        {
            return equipped.Contains(itemId);
        }

        public bool IsEquipped(EquipmentData equipment)
        {
            return IsEquipped(equipment.Id);
        }

        /// <summary>
        /// Resolves each equipped id through the inventory module and returns the first whose
        /// equipment type matches; null when none matches, which OnSlotSaveLoaded treats as a
        /// missing slot needing defaults.
        /// </summary>
        public ItemId GetEquipped(EEquipmentType type)
        {
            IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
            foreach (ItemId eIId in equipped)
            {
                EquipmentData eqd = inventoryModule.GetItemData(eIId) as EquipmentData;
                if (eqd != null && eqd.EquipmentType == type)
                {
                    return eIId;
                }
            }
            return null;
        }

        /// <summary>
        /// Both getters return copies, so callers may modify the result without affecting this
        /// instance.
        /// </summary>
        public List<ItemId> GetAllEquipped()
        {
            return new List<ItemId>(equipped);
        }

        public List<ItemId> GetAllUnlocked()
        {
            return new List<ItemId>(unlockedEquipment);
        }

    }
}

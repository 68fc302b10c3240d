/*
 * Static calls that hold no state, so each can be made from anywhere and in any order. Design
 * events may carry a number as their value. Progression events put the difficulty first and the
 * quest id second. Resource events give a flow (Source or Sink), a currency, an amount, and an
 * item type and item id naming where the resource came from or went. Enum values are lowered
 * through ToString().ToLower(), while some ids taken as strings are passed on as given.
 */
using Core.Enum;
using GameAnalyticsSDK;
using Modules.Inventory;

/// <summary>
/// The game's analytics events, each handed to GameAnalytics as one design, progression or
/// resource event. Event names are parts joined by ':', lower case.
/// </summary>
public static class AnalyticsManager
{
    /// <summary>
    /// Currency name for gold in resource events; item AnalyticIds and MaterialName results are the
    /// other currencies used here.
    /// </summary>
    private const string Gold = "gold";

    #region FTUE

    /// <summary>
    /// Sent with no value, like each FTUE event here; the name alone tells the step.
    /// </summary>
    public static void FTUELoadingCompleted()
    {
        GameAnalytics.NewDesignEvent("ftue:loading_completed");
    }

    public static void FTUENewGameCompleted()
    {
        GameAnalytics.NewDesignEvent("ftue:new_game_completed");
    }

    /// <summary>
    /// The tutorial events add a third name part under ftue:tutorial.
    /// </summary>
    public static void FTUETutorialStart()
    {
        GameAnalytics.NewDesignEvent("ftue:tutorial:start");
    }

    public static void FTUETutorialSkip()
    {
        GameAnalytics.NewDesignEvent("ftue:tutorial:skip");
    }

    public static void FTUETutorialQuestStart()
    {
        GameAnalytics.NewDesignEvent("ftue:tutorial:quest_start");
    }

    public static void FTUETutorialQuestComplete()
    {
        GameAnalytics.NewDesignEvent("ftue:tutorial:quest_complete");
    }

    public static void FTUETutorialQuestChestOpened()
    {
        GameAnalytics.NewDesignEvent("ftue:tutorial:quest_chest_opened");
    }

    public static void FTUETutorialResultRestarted()
    {
        GameAnalytics.NewDesignEvent("ftue:tutorial:result_restarted");
    }

    public static void FTUETutorialResultHeroesTab()
    {
        GameAnalytics.NewDesignEvent("ftue:tutorial:result_heroes_tab");
    }

    #endregion

    #region Menus and settings

    public static void SlotSavedCompleted()
    {
        GameAnalytics.NewDesignEvent("menu:slot_saved");
    }

    public static void SlotDeletedCompleted()
    {
        GameAnalytics.NewDesignEvent("menu:slot_deleted");
    }

    public static void OpenOptions()
    {
        GameAnalytics.NewDesignEvent("menu:options");
    }

    public static void InventoryView()
    {
        GameAnalytics.NewDesignEvent("menu:inventory");
    }

    /// <summary>
    /// One event a setting, so each can be counted on its own.
    /// </summary>
    public static void SaveSettings(int resolutionWidth, int resolutionHeight, string language, bool isFullscreen, string graphicPreset)
    {
        // Example: 1920 and 1080 give settings:resolution:1920x1080.
        GameAnalytics.NewDesignEvent("settings:resolution:" + resolutionWidth + "x" + resolutionHeight);
        // A null language throws here, after the resolution event is sent and before the other
        // three.
        GameAnalytics.NewDesignEvent("settings:language:" + language.ToLower());
        // bool.ToString() gives True or False, hence the ToLower: settings:fullscreen:true.
        GameAnalytics.NewDesignEvent("settings:fullscreen:" + isFullscreen.ToString().ToLower());
        // graphicPreset is passed as given, not lowered, so its case reaches the event name.
        GameAnalytics.NewDesignEvent("settings:graphic_preset:" + graphicPreset);
    }

    public static void SaveAudioSettings(int musicVolume, int ambianceVolume, int sfxVolume)
    {
        // Each volume is the event's value, not part of its name, so one event name per channel
        // covers every level.
        GameAnalytics.NewDesignEvent("settings:audio:music", musicVolume);
        GameAnalytics.NewDesignEvent("settings:audio:ambiance", ambianceVolume);
        GameAnalytics.NewDesignEvent("settings:audio:sfx", sfxVolume);
    }

    public static void SaveControlsSettings(bool isQwerty)
    {
        // Only two layouts are told apart: false always gives azerty.
        GameAnalytics.NewDesignEvent("settings:controls:" + (isQwerty ? "qwerty" : "azerty"));
    }

    public static void RateThisAppPopup()
    {
        GameAnalytics.NewDesignEvent("rate_app:popup");
    }

    public static void RateThisAppPopupYes()
    {
        GameAnalytics.NewDesignEvent("rate_app:yes");
    }

    public static void RateThisAppPopupNo()
    {
        GameAnalytics.NewDesignEvent("rate_app:no");
    }

    #endregion

    #region Heroes

    public static void HeroCustomize(EHero hero)
    {
        // ToString gives the EHero member's name, lowered here; a value with no member gives its
        // number as text.
        GameAnalytics.NewDesignEvent("hero:customize:" + hero.ToString().ToLower());
    }

    public static void HeroArmory(EHero hero)
    {
        GameAnalytics.NewDesignEvent("hero:armory:" + hero.ToString().ToLower());
    }

    public static void SelectedHeroesForQuest(EHero hero)
    {
        GameAnalytics.NewDesignEvent("hero:selected_for_quest:" + hero.ToString().ToLower());
    }

    public static void LevelUp(int level)
    {
        // The new level is the value, so all level-ups share one event name.
        GameAnalytics.NewDesignEvent("player:level_up", level);
    }

    public static void HeroPackDisplayed(string analyticPackId)
    {
        GameAnalytics.NewDesignEvent("hero_pack:displayed:" + analyticPackId);
    }

    public static void HeroPackBonusToggled(string analyticPackBonusId, bool isActive)
    {
        // Example: bonus id b1 turned on gives hero_pack:bonus:b1:on.
        GameAnalytics.NewDesignEvent("hero_pack:bonus:" + analyticPackBonusId + ":" + (isActive ? "on" : "off"));
    }

    #endregion

    #region Quests

    public static void QuestStarted(string questId, EDifficulty difficulty)
    {
        // With the difficulty as first level, every quest of one difficulty shares that level and
        // the quest id sits under it.
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, DifficultyName(difficulty), questId);
    }

    public static void QuestStarted(EDifficulty difficulty)
    {
        // Overload without a quest id: the progression has the difficulty level only.
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, DifficultyName(difficulty));
    }

    public static void QuestCompleted(string questId, EDifficulty difficulty)
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, DifficultyName(difficulty), questId);
    }

    public static void QuestCompleted(EDifficulty difficulty)
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, DifficultyName(difficulty));
    }

    public static void QuestFailed(string questId, EDifficulty difficulty)
    {
        // A failure always carries its quest id; no overload sends one without it.
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, DifficultyName(difficulty), questId);
    }

    /// <summary>
    /// seconds is the quest timer, rounded.
    /// </summary>
    public static void QuestLength(EDifficulty difficulty, int seconds)
    {
        // The seconds are the value and the lowered difficulty is the last name part.
        GameAnalytics.NewDesignEvent("quest:length:" + DifficultyName(difficulty), seconds);
    }

    public static void QuestCompletedCount(int count)
    {
        GameAnalytics.NewDesignEvent("quest:completed_count", count);
    }

    public static void QuestFailedBackToMap()
    {
        GameAnalytics.NewDesignEvent("quest:failed:back_to_map");
    }

    public static void QuestFailedRestart()
    {
        GameAnalytics.NewDesignEvent("quest:failed:restart");
    }

    public static void QuestAdrenalineRushUse(int adrenalineLevel)
    {
        // The adrenaline level at the time of use is the value.
        GameAnalytics.NewDesignEvent("quest:adrenaline_rush", adrenalineLevel);
    }

    public static void BossEngaged(string bossId)
    {
        // bossId goes in as given, unlike power and crafted item ids, which are lowered.
        GameAnalytics.NewDesignEvent("boss:engaged:" + bossId);
    }

    public static void BossDefeated(string bossId)
    {
        GameAnalytics.NewDesignEvent("boss:defeated:" + bossId);
    }

    public static void BossKillCount(string bossId, int killCount)
    {
        // killCount is the value, with one event name per boss.
        GameAnalytics.NewDesignEvent("boss:kill_count:" + bossId, killCount);
    }

    #endregion

    #region Powers and items

    public static void PowerUsed(EPowerType powerType, string powerId)
    {
        // Both parts are lowered, so a power id Fireball ends the name in :fireball; a null
        // powerId throws.
        GameAnalytics.NewDesignEvent("power:used:" + powerType.ToString().ToLower() + ":" + powerId.ToLower());
    }

    public static void PowerEquipped(EPowerType powerType, string powerId)
    {
        GameAnalytics.NewDesignEvent("power:equipped:" + powerType.ToString().ToLower() + ":" + powerId.ToLower());
    }

    public static void UseItem(ItemData item, int quantity)
    {
        // Sink of the item's own currency, item.AnalyticId; a null item throws before anything is
        // sent.
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, item.AnalyticId, quantity, "item", "use");
    }

    public static void UseInstantItem(int quantity, bool fromChest)
    {
        // Instant items are a design event with the quantity as value rather than a resource, and
        // the source picks the last part.
        GameAnalytics.NewDesignEvent("item:instant:" + (fromChest ? "chest" : "loot"), quantity);
    }

    #endregion

    #region Loot and rewards

    public static void LootFromMonsterOrReward(ItemData item, int quantity)
    {
        // The item enters its own currency; loot and monster_or_reward name where it came from.
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, item.AnalyticId, quantity, "loot", "monster_or_reward");
    }

    public static void LootFromInGameChest(ItemData item, int quantity)
    {
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, item.AnalyticId, quantity, "loot", "in_game_chest");
    }

    public static void LootFromRewardChest(ERarity rarity, ECraftingItemType craftingItemType, int quantity)
    {
        // Reward chest materials count under the material's name from MaterialName, not an item
        // id.
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, MaterialName(rarity, craftingItemType), quantity, "loot", "reward_chest");
    }

    public static void MatsCollectedFromScrap(ERarity rarity, ECraftingItemType craftingItemType, int quantity)
    {
        // Scrapping is a Source of materials under crafting and scrap, beside the craft Sink
        // below.
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, MaterialName(rarity, craftingItemType), quantity, "crafting", "scrap");
    }

    public static void RewardGoldBundleItem(string analyticId)
    {
        GameAnalytics.NewDesignEvent("reward:gold_bundle:" + analyticId);
    }

    public static void RewardQuestItem(string analyticId)
    {
        GameAnalytics.NewDesignEvent("reward:quest_item:" + analyticId);
    }

    #endregion

    #region Crafting

    public static void UseMatsForCrafting(ERarity rarity, ECraftingItemType craftingItemType, int quantity)
    {
        // Uses the same currency names as LootFromRewardChest and MatsCollectedFromScrap, so one
        // material's sources and sinks fall under one currency.
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, MaterialName(rarity, craftingItemType), quantity, "crafting", "craft");
    }

    public static void GoldUseForCrafting(int gold)
    {
        // Gold spent in a craft gets the same crafting and craft pair as the materials, so both
        // costs of a craft share it.
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, Gold, gold, "crafting", "craft");
    }

    public static void CraftSuccess()
    {
        GameAnalytics.NewDesignEvent("crafting:success");
    }

    public static void CraftFailed()
    {
        GameAnalytics.NewDesignEvent("crafting:failed");
    }

    public static void CraftCompleted(string itemId)
    {
        GameAnalytics.NewDesignEvent("crafting:completed:" + itemId.ToLower());
    }

    /// <summary>
    /// percent is the success chance bought on top of the recipe's.
    /// </summary>
    public static void CraftAdditionalChance(int percent)
    {
        // Example: 15 extra percent sends crafting:additional_chance with the value 15.
        GameAnalytics.NewDesignEvent("crafting:additional_chance", percent);
    }

    #endregion

    private static string DifficultyName(EDifficulty difficulty)
    {
        // Shared by the progression events and QuestLength, so a difficulty reads the same in
        // both.
        return difficulty.ToString().ToLower();
    }

    private static string MaterialName(ERarity rarity, ECraftingItemType craftingItemType)
    {
        // The type name, then '_', then the rarity name, both lowered; each material event builds
        // its currency here, so one pair always gives one name.
        return craftingItemType.ToString().ToLower() + "_" + rarity.ToString().ToLower();
    }
}

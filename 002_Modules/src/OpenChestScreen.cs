/*
 * Runs the end-of-quest chest reward screen. Show sets the title, hides the button and loot panel
 * and starts the intro. When the intro is done, OnIntroDone builds the chest list and clears the
 * chests held in the reward inventory. It then rolls loot for each chest, adds the items to the
 * player inventory at once and spawns the 3D chest setup. InitChests waits for the drop sequence,
 * fills the per-rarity counters and shows the "open all" button. The button acts twice, tracked by
 * chestOpened: the first press plays the opening and reveals the items one by one, the second
 * animates out and swaps to the Result screen. OnDestroy restores the orthographic camera and
 * destroys the chest setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using I2.Loc;
using Modules.Inventory;
using Modules.Reward;
using Modules.Sound;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OpenChestScreenInfo
{
}

public class OpenChestScreen :  AnimateScreenBehaviour, IScreen
{
    [SerializeField] private GameObject             chestSetupPrefab;
    [SerializeField] private GameObject             fxTransitions;
    [SerializeField] private YourLootPanel          yourLootPanel;
    [SerializeField] private Button                 button;
    [SerializeField] private TextMeshProUGUI        buttonTxt;
    [SerializeField] private GameObject             titleContainer;
    [SerializeField] private TextMeshProUGUI        titleTxt;
    [SerializeField] private List<ChestEntry>       chestEntries;
    [SerializeField] private GameObject             background;
    [SerializeField] private HorizontalLayoutGroup  hlgWrapperChest;
    
    private ChestSetup chestSetup;
    private bool chestOpened;
    /// <summary>
    /// One entry per chest, duplicates included, sorted from the highest rarity value down.
    /// </summary>
    List<ERarity> chestToGive = new List<ERarity>();
    
    // VISUAL ONLY
    private LootInfo lootInfo;
    
    public GameObject GameObject
    {
        get { return gameObject; }
    }
    
    public Coroutine Hide()
    {
        return null;
    }

    public void HideImmediate()
    {
    }

    protected override void OnIntroDone()
    {
        base.OnIntroDone();

        
        IRewardModule rewardModule = GameEngine.Module<IRewardModule>();
        IScreenModule screenModule = GameEngine.Module<IScreenModule>();

        Modules.Inventory.IInventoryModule inventoryModule = GameEngine.Module<Modules.Inventory.IInventoryModule>();
        
        // Perspective camera while the 3D chests are shown; OnDestroy switches back to
        // orthographic.
        screenModule.SetCameraOrtho(false);
 
        IGameSessionModule gameSessionModule = GameEngine.Module<IGameSessionModule>();
        QuestReward questReward = gameSessionModule.CurrentQuestReward;
        // Must be built before ClearChestInInventory below, because GetChestToUnlock reads the
        // chests still held in the reward inventory.
        chestToGive = GetChestToUnlock(questReward);
        
        GameEngine.Module<IRewardModule>().ClearChestInInventory();

        // Merges the loot of every chest into one LootInfo. The items are granted in the loop
        // below, before any chest is opened on screen.
        lootInfo = new LootInfo();
        foreach (ERarity rarity in chestToGive)
        {
            LootInfo questLootInfo = rewardModule.GetChestRewardLoot(rarity);
            lootInfo.Merge(questLootInfo);
        }
        
        foreach (ItemLoot item in lootInfo.Items)
        {
            ItemData itemData = inventoryModule.GetItemData(item.ItemId);
            inventoryModule.AddItemToInventory(item.ItemId, inventoryModule.GetPlayerInventoryId(), item.Quantity);
            // Every looted item must be a CraftingItemData; for any other type the "as" cast gives
            // null and reading CraftingItemType throws.
            AnalyticsManager.LootFromRewardChest(itemData.Rarity, (itemData as CraftingItemData).CraftingItemType, item.Quantity);
        }
        
        GameObject chestSetupGo = Instantiate(chestSetupPrefab);
        chestSetup = chestSetupGo.GetComponent<ChestSetup>();

        StartCoroutine(InitChests(chestToGive));
    }

    private IEnumerator InitChests(List<ERarity> chests)
    {
        // Waits for the whole drop-and-light sequence. The field passed here holds the same list
        // OnIntroDone passed as chests.
        yield return StartCoroutine(chestSetup.Init(chestToGive));
        
        foreach (ERarity rarity in Enum.GetValues(typeof(ERarity)))
        {
            // Counts the chests of each rarity; for example [Epic, Rare, Rare] gives Rare 2 and
            // Epic 1, and every other rarity gets 0, which its row shows as "-".
            int quantity = chests.FindAll(x => x == rarity).Count;
            ChestEntry entry = chestEntries.Find(x => x.Rarity == rarity);
            entry.Init(quantity);
        }

        buttonTxt.text = LocalizationManager.GetTermTranslation("OpenChestScreen/Button_OpenAllChests_ID");
        button.gameObject.SetActive(true);
    }
    
    public Coroutine Show(params object[] param)
    {
        AnimateIn();
        
        // A ratio below 1.7 (4:3 is about 1.33) sets the chest spacing to 200; 16:9 (about 1.78)
        // keeps the prefab's spacing.
        var aspectRatio = (float)Screen.width / (float)Screen.height;
        if(aspectRatio < 1.7f)
        {
            hlgWrapperChest.spacing = 200f;
        }
        background.SetActive(false);
        
        // The button stays hidden until InitChests has finished.
        button.gameObject.SetActive(false);
        titleContainer.SetActive(true);
        titleTxt.text = LocalizationManager.GetTermTranslation("OpenChestScreen/YourTreasuresTitle_ID");
        yourLootPanel.gameObject.SetActive(false);
        
        return null;
    }

    private List<ERarity> GetChestToUnlock(QuestReward questReward)
    {
        List<ERarity> chestToGive = new List<ERarity>();

        // Adds ChestCount copies of the quest's single chest rarity; a count of 2 with Rare adds
        // two Rare entries.
        for (int i = 0; i < questReward.ChestCount; i++)
        {
            chestToGive.Add(questReward.ChestRarity);
        }
        
        chestToGive.AddRange(GameEngine.Module<IRewardModule>().GetChestsInInventory());

        IGamePhasesModule gamePhaseModule = GameEngine.Module<IGamePhasesModule>();
        chestToGive.AddRange(gamePhaseModule.ChestOpened);

        chestToGive.Sort(RaritySort);
        return chestToGive;
    }

    /// <summary>
    /// Sorts in descending order of the enum's int value: it returns -1 when the first rarity is
    /// higher, so the values 1, 3, 2 sort to 3, 2, 1.
    /// </summary>
    private int RaritySort(ERarity rarity1, ERarity rarity2)
    {
        if ((int)rarity1 > (int)rarity2) { return -1; }
        if ((int)rarity1 < (int)rarity2) { return 1;  }
        return 0;
    }

    /// <summary>
    /// Does nothing: no intro runs and OnIntroDone is not reached through this path.
    /// </summary>
    public Coroutine ShowImmediate(params object[] param)
    {
        return null;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        
        IScreenModule screenModule = GameEngine.Module<IScreenModule>();
        screenModule.SetCameraOrtho(true);
        
        if (chestSetup != null)
        {
            Destroy(chestSetup.gameObject);
            chestSetup = null;
        }
    }

    public void OnButtonClick()
    {
        // Hidden at once so a click cannot start the same step twice; OpenChests shows it again
        // when it ends.
        button.gameObject.SetActive(false);

        if (!chestOpened)
        {
            if (GameEngine.Module<IGameSessionModule>().IsCurrentQuestTutorial)
            {
                AnalyticsManager.FTUETutorialQuestChestOpened();
            }
            StartCoroutine(OpenChests());
        }
        else
        {
            AnimateOut(() =>
            {
                StartCoroutine(ShowResultScreen());
            });
        }
    }

    private IEnumerator ShowResultScreen()
    {
        IScreenModule screenModule = GameEngine.Module<IScreenModule>();
        // Loads and shows the Result screen before unloading this one.
        yield return screenModule.LoadScreen(EScreen.Result);
        yield return screenModule.ShowScreen(EScreen.Result);
        screenModule.UnloadScreen(EScreen.OpenChestScreen);
    }

    private IEnumerator OpenChests()
    {
        GameEngine.Module<ISoundModule>().PlaySound(new SoundId("SFX_Menu_OpenChest"));
        // Timing: Open trigger, disappear effects 0.1 s later, all chests hidden 0.2 s after that,
        // then the loot panel appears and the first item follows 0.5 s later.
        chestSetup.OpenChests(chestToGive);
        
        yield return new WaitForSeconds(0.1f);
        chestSetup.DisappearChests();
        yield return new WaitForSeconds(0.2f);

        chestSetup.DeactivateAllChests();
        titleContainer.gameObject.SetActive(false);
        yourLootPanel.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        
        Modules.Inventory.IInventoryModule inventoryModule = GameEngine.Module<Modules.Inventory.IInventoryModule>();
        List<ItemLoot> itemList = lootInfo.Items;
        // Sorts from lowest to highest item rarity. ShowLootItem puts each new row first, so the
        // highest rarity ends up at the top.
        itemList.Sort((item1, item2) =>
        {            
            return inventoryModule.GetItemData(item1.ItemId).Rarity.CompareTo(inventoryModule.GetItemData(item2.ItemId).Rarity);
        });
        
        foreach (ItemLoot loot in itemList)
        {
            ItemData itemData = inventoryModule.GetItemData(loot.ItemId);
            yourLootPanel.ShowLootItem(itemData, loot.Quantity);

            // Items appear 0.4 s apart, so 5 items take 2 s.
            yield return new WaitForSeconds(0.4f);
        }

        buttonTxt.text = LocalizationManager.GetTermTranslation("OpenChestScreen/Button_Continue_ID");
        // The next button click goes to the Result screen.
        chestOpened = true;
        button.gameObject.SetActive(true);
    }
}

/*
 * Drives the end-of-quest result screen. Show animates in, collects the chests to give and
 * displays the gold and one chest tile per rarity. It then starts a coroutine that loads every
 * selected hero, picks the best one, fills the summary, hero cards and best-hero panel, and
 * finally grants gold and experience. The claim flow fades the UI out, plays each chest's land and
 * open animations, adds its loot to the inventory and shows it, then fades back in, clears the
 * stored chests and saves. Two tab buttons switch between the summary and heroes panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.Entity;
using Modules.Inventory;
using Modules.Progression;
using Modules.Reward;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultScreen : AnimateScreenBehaviour, IScreen
{
    [SerializeField]
    private ResultSummary summary;

    [SerializeField]
    private ResultBestHero bestHeroResult;

    [SerializeField]
    private CanvasGroup uiContainer;

    [SerializeField]
    private ResultSummaryLoot summaryLoot;

    [SerializeField]
    private List<HeroSummary> heroesSummary;

    [SerializeField]
    private GameObject chestUIRewardItemPrefab;

    [SerializeField]
    private GameObject chestRewardAnchor;

    [SerializeField]
    private GameObject itemPrefab;

    [SerializeField]
    private GameObject itemLootLayout;

    [SerializeField]
    private GameObject summaryPanel;

    [SerializeField]
    private GameObject heroesPanel;

    [SerializeField]
    private Animator lootAnimator;

    [SerializeField]
    private TextMeshProUGUI questName;

    [SerializeField]
    private GameObject backToMapBtn;

    [SerializeField]
    private GameObject claimChestBtn;

    [SerializeField]
    private GameObject restartBtn;

    private BaseHero bestHero;

    private IGameSessionModule session;

    private IProgressionModule progression;

    /// <summary>
    /// Set on the first claim click, so further clicks cannot start a second claim flow.
    /// </summary>
    private bool chestClaimed;

    /// <summary>
    /// Index into panelButtons: the click handlers use 0 for the summary tab and 1 for the heroes
    /// tab.
    /// </summary>
    private int selectedTabIndex;

    public GameObject GameObject {
        get {
            return gameObject;
        }
    }


    /// <summary>
    /// Filled as each hero load completes, in completion order. GetHeroes waits until this list
    /// holds one hero per selected id.
    /// </summary>
    private List<BaseHero> heroes = new List<BaseHero>();
    /// <summary>
    /// Holds one entry per chest, so repeated rarities stand for several chests of that rarity.
    /// </summary>
    private List<ERarity> chestToGive = new List<ERarity>();

    [SerializeField]
    private List<Button> panelButtons = new List<Button>();

    /// <summary>
    /// Releases the best hero, every loaded hero and every hero card. It returns no coroutine, so
    /// callers have nothing to wait on.
    /// </summary>
    public Coroutine Hide() {

        bestHero.Dispose();

        foreach (var hero in heroes) {
            hero.Dispose();
        }

        foreach (var heroSummary in heroesSummary) {
            heroSummary.Dispose();
        }

        return null;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        bestHero.Dispose();
        foreach (var hero in heroes)
        {
            hero.Dispose();
        }
    }

    /// <summary>
    /// Reselects the current tab button every frame, so the tab keeps its selected look even after
    /// another control takes the selection.
    /// </summary>
    public void Update()
    {
        SelectTab(panelButtons[selectedTabIndex], true);
    }

    public void HideImmediate()
    {
    }

    public Coroutine Show(params object[] param) {
        AnimateIn();
        var gameSessionModule = GameEngine.Module<IGameSessionModule>();

        //Load the chest to give
        var questReward = gameSessionModule.CurrentQuestReward;
        chestToGive = GetChestToUnlock(questReward);

        //Setup the gold earned
        var goldBase = questReward.Gold;
        // The label uses only the hero gold multiplier, while GiveGoldAndXP also adds the pack
        // bonus. The cast truncates, so 1.5 times 101 shows 151.
        var gold = GameEngine.Module<IGamePhasesModule>().GetHeroGoldMultiplier() * goldBase;
        summaryLoot.SetGoldReward((int)gold);

        ShowChestToGive();

        //No loot since quest complete
        claimChestBtn.SetActive(false);
        restartBtn.SetActive(true);
        backToMapBtn.SetActive(true);
        // Returns the coroutine so a caller can wait until the heroes are loaded and the rewards
        // are granted.
        return StartCoroutine(Show_internal());
    }

    /// <summary>
    /// Builds the flat chest list in a fixed order: ChestCount copies of the quest's chest rarity,
    /// then chests held by the reward module, then chests opened during the phases. For example,
    /// ChestCount 2 of rarity R plus one stored chest gives [R, R, stored].
    /// </summary>
    private List<ERarity> GetChestToUnlock(QuestReward questReward) {
        var rewardList = new List<ERarity>();

        //Reward chest
        for (int i = 0; i < questReward.ChestCount; i++) {
            rewardList.Add(questReward.ChestRarity);
        }

        //Get chest in inventory
        var rewardModule = GameEngine.Module<IRewardModule>();
        rewardList.AddRange(rewardModule.GetChestsInInventory());

        //Chest Opened
        IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
        rewardList.AddRange(gamePhasesModule.ChestOpened);
        return rewardList;
    }

    private void ShowChestToGive() {
        // Walks the rarities in enum order and counts the matches, so three chests of one rarity
        // become a single tile with count 3, and a rarity with no chests gets no tile.
        foreach (var rarity in Enum.GetValues(typeof(ERarity))) {
            int count = chestToGive.FindAll(x => x == (ERarity)rarity).Count;

            if (count > 0) {
                var chest = Instantiate(chestUIRewardItemPrefab);
                summaryLoot.AddChest(chest);

                // Reset after AddChest has reparented the tile, so it sits at the container's
                // origin at unit scale.
                chest.transform.localPosition = Vector3.zero;
                chest.transform.localScale = Vector3.one;

                chest.SetActive(true);
                var chestUIRewardItem = chest.GetComponent<ChestUIRewardItem>();
                chestUIRewardItem.Init((ERarity)rarity, count);
            }
        }
    }

    /// <summary>
    /// The immediate variant goes through the same animated Show path.
    /// </summary>
    public Coroutine ShowImmediate(params object[] param) {
        return Show(param);
    }

    /// <summary>
    /// The order matters: session and progression must be cached before GetHeroes reads them,
    /// heroes must be loaded before the best hero is chosen, and bestHero must be set before
    /// SetupHeroesSummary removes it from the card list and before the best-hero panel is filled.
    /// </summary>
    private IEnumerator Show_internal() {
        session = GameEngine.Module<IGameSessionModule>();
        progression = GameEngine.Module<IProgressionModule>();

        yield return GetHeroes();
        DetermineBestHero();

        SetupHeroesSummary();

        summary.Init();

        bestHeroResult.SwitchHero(bestHero);

        questName.text = I2.Loc.ScriptLocalization.Get(session.CurrentQuestData.TitleLocId);

        GiveGoldAndXP();
    }

    private void GiveGoldAndXP() {
        IGameSessionModule sessionModule = GameEngine.Module<IGameSessionModule>();
        IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
        QuestReward reward = sessionModule.CurrentQuestReward;

        int baseGold = reward.Gold;
        int xp = reward.Exp;

        ItemId goldId = new ItemId("Gold");
        ItemData goldData = inventoryModule.GetItemData(goldId);
        // The multipliers are added, not multiplied: a pack bonus of 0.5 plus a hero multiplier of
        // 1 gives 1.5, so 100 base gold grants 150. The result is truncated to an int.
        float multiplier = this.GetPackBonusGoldMultiplier() + GameEngine.Module<IGamePhasesModule>().GetHeroGoldMultiplier();
        float goldWon = multiplier * baseGold;

        AnalyticsManager.LootFromMonsterOrReward(goldData, (int)goldWon);
        inventoryModule.AddItemToPlayerInventory(goldId, (int)goldWon);
        progression.PlayerProgression.AddExperience(xp + this.GetPackBonusXp(xp));
    }

    /// <summary>
    /// PackBonusValue is a percentage of base XP: a value of 10 on 37 XP gives 3.7, which rounds to
    /// 4. An active bonus always grants at least 1, so 10 percent of 4 XP still adds 1.
    /// </summary>
    private int GetPackBonusXp(int baseXp) {
        GenericId packId = new GenericId("DiplomatPack");
        IHeroPackSystem heroPackSystem = GameEngine.Module<IInventoryModule>().PackSystem;

        if (heroPackSystem.IsPackBonusActive(packId)) {
            int bonusXp = Mathf.RoundToInt(baseXp * (heroPackSystem.GetPackEntry(packId).PackBonusValue / 100.0f));

            return Mathf.Max(1, bonusXp);
        }

        return 0;
    }

    /// <summary>
    /// Turns the pack percentage into a fraction that is added to the gold multiplier, so 50
    /// becomes 0.5. When the bonus is inactive, it returns 0.
    /// </summary>
    private float GetPackBonusGoldMultiplier() {
        GenericId packId = new GenericId("EntertainerPack");
        IHeroPackSystem heroPackSystem = GameEngine.Module<IInventoryModule>().PackSystem;

        if (heroPackSystem.IsPackBonusActive(packId)) {
            return heroPackSystem.GetPackEntry(packId).PackBonusValue / 100.0f;
        }

        return 0.0f;
    }

    /// <summary>
    /// With a single hero, the tab buttons are hidden and the cards are left untouched. Otherwise
    /// the cards show the heroes other than the best one, in selection order. Cards beyond the
    /// remaining count are hidden, and heroes beyond the card count get no card.
    /// </summary>
    private void SetupHeroesSummary() {
        List<EHero> heroSelected = progression.HeroesProgression.GetSelectedHero();
        if (heroSelected.Count <= 1) {
            // Since we only have one hero, hide the panel buttons
            foreach (var panelButton in panelButtons) {
                panelButton.gameObject.SetActive(false);
            }
            return;
        }

        //Remove the best hero since already there
        heroSelected.Remove(HeroUtil.GetHero(bestHero.Id));
        for (int i = 0; i < heroesSummary.Count; i++) {
            if (i < heroSelected.Count) {
                var currentHero = heroSelected[i];
                heroesSummary[i].Init(HeroUtil.GetEntityId(currentHero));
            }
            else {
                heroesSummary[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Starts one loading coroutine per hero id all at once, then checks once per frame until as
    /// many heroes have arrived as ids were requested.
    /// </summary>
    private IEnumerator GetHeroes() {
        var heroList = progression.HeroesProgression.GetSelectedHeroId();
        var entityModule = GameEngine.Module<IEntityModule>();
        foreach (var heroId in heroList) {
            IEntityRequest request = entityModule.GetEntityRequest(heroId);
            StartCoroutine(WaitForHeroLoading(request));
        }

        //Wait for all the heroes to be loaded
        while (heroes.Count < heroList.Count) {
            yield return null;
        }
    }

    /// <summary>
    /// Yielding the request waits for it to finish before its entity is cast to BaseHero and added.
    /// </summary>
    private IEnumerator WaitForHeroLoading(IEntityRequest request) {
        yield return request;
        heroes.Add((BaseHero)request.entity);
    }

    private void DetermineBestHero() {
        var heroIds = heroes.Select(h => h.Id).ToList();
        // If no loaded hero has the returned id, FirstOrDefault leaves bestHero null.
        EntityId bestId = progression.CurrentQuestProgression.GetBestHero(heroIds);

        bestHero = heroes.FirstOrDefault(h => h.Id == bestId); 
    }

    /// <summary>
    /// The screen is unloaded and the quest restarted only once the out animation completes.
    /// </summary>
    public void OnRestartClick() {
        if (GameEngine.Module<IGameSessionModule>().IsCurrentQuestTutorial) {
            AnalyticsManager.FTUETutorialResultRestarted();
        }

        AnimateOut(() => {
            GameEngine.Module<Core.Interface.IScreenModule>().UnloadScreen(EScreen.Result);
            session.RestartQuest();
        });
    }

    public void OnPlayNextClick() {
        AnimateOut(() => {
            session.EnterMainMenu();
        });
    }

    public void OnBackToMapClick() {
        AnimateOut(() => {
            session.ReturnToMap();
        });
    }

    /// <summary>
    /// Clears the previous tab with a pointer-exit, then selects tab 0. The panels are swapped only
    /// when the summary panel is not already active.
    /// </summary>
    public void OnSummaryClick() {
        SelectTab(panelButtons[selectedTabIndex], false);
        selectedTabIndex = 0;
        SelectTab(panelButtons[selectedTabIndex], true);
        if (!summaryPanel.activeInHierarchy) {
            summaryPanel.SetActive(true);
            heroesPanel.SetActive(false);
        }
    }

    public void OnHeroesSummaryClick() {
        if (GameEngine.Module<IGameSessionModule>().IsCurrentQuestTutorial) {
            AnalyticsManager.FTUETutorialResultHeroesTab();
        }

        SelectTab(panelButtons[selectedTabIndex], false);
        selectedTabIndex = 1;
        SelectTab(panelButtons[selectedTabIndex], true);
        if (!heroesPanel.activeInHierarchy) {
            summaryPanel.SetActive(false);
            heroesPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Deselection sends a pointer-exit event to the button's handlers rather than changing which
    /// object the event system has selected.
    /// </summary>
    private void SelectTab(Button button, bool selected) {
        if (selected) {
            button.Select();
        }
        else {
            var pointerEventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            UnityEngine.EventSystems.ExecuteEvents.Execute(button.gameObject, pointerEventData, UnityEngine.EventSystems.ExecuteEvents.pointerExitHandler);
        }
    }

    public void OnClaimChestsClick() {
        if (!chestClaimed) {
            chestClaimed = true;
            StartCoroutine(ClaimChestFlow());
        }
    }

    /// <summary>
    /// Chests are opened strictly one after another. The stored chests are cleared and the
    /// inventory is saved only after every chest and the fade-in have finished.
    /// </summary>
    private IEnumerator ClaimChestFlow() {
        //Hide UI
        yield return StartCoroutine(ShowUI(false));

        foreach (var rarity in chestToGive) {
            yield return StartCoroutine(RewardChest(rarity));
        }

        //No loot since quest complete
        claimChestBtn.SetActive(false);
        restartBtn.SetActive(true);
        backToMapBtn.SetActive(true);

        //Show UI
        yield return StartCoroutine(ShowUI(true));

        GameEngine.Module<IRewardModule>().ClearChestInInventory();
        GameEngine.Module<IInventoryModule>().SaveInventory();
    }

    /// <summary>
    /// Loads this rarity's chest prefab from the asset bundle through the chest visual config and
    /// places it under the anchor. It waits for the Land and then the Open animation events, adds
    /// the rolled loot to the player inventory, shows it, then destroys the chest and unloads the
    /// asset request.
    /// </summary>
    private IEnumerator RewardChest(ERarity chestRarity)
    {
        IRewardModule rewardModule = GameEngine.Module<IRewardModule>();

        IAssetRequest<GameObject> request = GameEngine.AssetBundleModule.GetAsset<GameObject>(rewardModule.GetChestVisualConfig().GetChestPrefabAssetPath(chestRarity));
        yield return request;

        var chestGameObject = GameObject.Instantiate(request.Asset);
        // Sets the layer on the whole hierarchy, because setting it on the root alone would leave
        // its children on their original layers.
        RecursiveSetLayer(LayerMask.NameToLayer("UI"), chestGameObject.transform);
        chestGameObject.transform.SetParent(chestRewardAnchor.transform);
        chestGameObject.transform.localPosition = Vector3.zero;
        chestGameObject.transform.localScale = Vector3.one;
        chestGameObject.transform.localRotation = Quaternion.identity;

        //Preparing Animations 
        Animator chestAnimator = chestGameObject.GetComponent<Animator>();
        TriggerAnimationEvent eventTrigger = chestGameObject.GetComponent<TriggerAnimationEvent>();
        // Shared flag set by the animation event handler. It is reset after the Land wait so the
        // same flag can be reused for the Open step.
        bool animDone = false;

        TriggerAnimationEvent.AnimationStepReachedEvent stepReached = delegate (object s, string trigger)
        {
            if(trigger == "LandDone")
            {
                animDone = true;
            }
        };
        eventTrigger.AnimationStepReached += stepReached;
        //Play Animation
        chestAnimator.SetTrigger("Land");
        //wait for animation
        while (!animDone)
        {
            yield return null;
        }
        animDone = false;
        // The Land handler is removed before the Open handler is attached, so each wait reacts
        // only to its own event name.
        eventTrigger.AnimationStepReached -= stepReached;
        stepReached = delegate (object s, string trigger)
        {
            if (trigger == "OpenDone")
            {
                animDone = true;
            }
        };

        chestGameObject.GetComponent<ChestVisualBehavior>().openedFX.SetActive(true);
        chestGameObject.GetComponent<ChestVisualBehavior>().openedFX.transform.localScale = new Vector3(5, 5, 5);
        eventTrigger.AnimationStepReached += stepReached;
        //Play Animation
        chestAnimator.SetTrigger("Open");
        //wait for animation
        while (!animDone)
        {
            yield return null;
        }
        eventTrigger.AnimationStepReached -= stepReached;

        //Add item to loot panel
        IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();

        // The loot is rolled and added to the inventory before it is displayed. Saving happens
        // once, at the end of ClaimChestFlow.
        LootInfo info = rewardModule.GetChestRewardLoot(chestRarity);
        foreach (var item in info.Items)
        {
            inventoryModule.AddItemToInventory(item.ItemId, inventoryModule.GetPlayerInventoryId(), item.Quantity);
        }
                
        yield return ShowLoot(info);

        //Destroy the chest
        GameObject.Destroy(chestGameObject);

        request.Unload();
    }

    /// <summary>
    /// Depth-first walk that sets the layer on this transform and on every descendant.
    /// </summary>
    private void RecursiveSetLayer(int layer, Transform t){
        t.gameObject.layer = layer;
        for(int i = 0; i < t.childCount; i++){
            RecursiveSetLayer(layer, t.GetChild(i));
        }
    }

    /// <summary>
    /// Creates one icon per loot item under the layout and plays the show trigger. It holds for 2
    /// seconds, plays the close trigger and waits 0.25 seconds, then hides the animator and
    /// destroys the icons, so each chest's loot display takes about 2.25 seconds.
    /// </summary>
    private IEnumerator ShowLoot(LootInfo lootInfo) {
        IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();

        List<ArmoryItemIcon> itemsGO = new List<ArmoryItemIcon>();
        foreach (var item in lootInfo.Items)
        {
            var go = GameObject.Instantiate(itemPrefab);
            go.transform.SetParent(itemLootLayout.transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);
            ArmoryItemIcon armoryItemIcon = go.GetComponent<ArmoryItemIcon>();
            ArmoryItemModel model = new ArmoryItemModel();
            model.itemData = inventoryModule.GetItemData(item.ItemId);
            model.inventoryId = inventoryModule.GetPlayerInventoryId();
            model.quantity = item.Quantity;
            armoryItemIcon.SetModel(model);
            itemsGO.Add(armoryItemIcon);
        }

        lootAnimator.gameObject.SetActive(true);
        lootAnimator.SetTrigger("ShowLoot");        

        yield return new WaitForSeconds(2f);
        lootAnimator.SetTrigger("CloseLoot");
        yield return new WaitForSeconds(0.25f);
        lootAnimator.gameObject.SetActive(false);

        foreach (var item in itemsGO)
        {
            GameObject.Destroy(item.gameObject);
        }

        itemsGO.Clear();
    }

    /// <summary>
    /// Fades the canvas group alpha over 0.25 seconds. Because time counts down from lerpTime,
    /// Lerp(max, min, time / lerpTime) starts at min and ends at max; halfway through a fade-in, at
    /// 0.125 seconds, alpha is 0.5.
    /// </summary>
    private IEnumerator ShowUI(bool show) {
        float lerpTime = 0.25f;     //Seconds

        float time = lerpTime;
        float min = show ? 0 : 1;
        float max = show ? 1 : 0;

        while (time > 0) {
            uiContainer.alpha = Mathf.Lerp(max, min, time / lerpTime);
            time -= Time.deltaTime;

            yield return null;
        }

        // Snaps to the end value, since the last frame of the loop can stop short of it.
        uiContainer.alpha = max;
    }
}

/*
 * Runs a two-phase level-up screen. Phase one shows the reached level and one icon per reward.
 * Phase two rolls every chest reward, adds the loot to the player inventory and reveals the items
 * one by one before showing the continue button. Animation step events from the menu and phase-two
 * animators drive the sequence, and the phase field records the state: -1 intro playing, 0 waiting
 * for input, 1 outro requested, 2 phase two entering, 3 loot showing, 4 closing. onDone runs after
 * the final outro, once cleanup is done.
 */
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.Inventory;
using Modules.Progression;
using Modules.Reward;
using Modules.Sound;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LevelUpPanel : MonoBehaviour {
    [SerializeField] GameObject heroSlotPrefab;
    [SerializeField] GameObject chestPrefab;
    [SerializeField] RectTransform container;
    [SerializeField] GameObject phase1Object;
    [SerializeField] GameObject phase2Object;

    [SerializeField] Animator menuAnimator;
    [SerializeField] Animator phase1Animator;
    [SerializeField] Animator phase2Animator;
    [SerializeField] TextMeshProUGUI levelTitle;
    [SerializeField] YourLootPanel lootPanel;
    [SerializeField] GameObject continueButton;

    Action onDone;
    /// <summary>
    /// OnClick acts only in phase 0 and OnContinueButtonClick only in phase 3, so presses at other
    /// times do nothing.
    /// </summary>
    int phase = -1;
    /// <summary>
    /// Holds the triggers subscribed in Init so Dispose can remove exactly those handlers.
    /// </summary>
    private List<TriggerAnimationEvent> animTriggers = new List<TriggerAnimationEvent>();
    List<PlayerProgressionReward> rewards = new List<PlayerProgressionReward>();

    public void Init(List<PlayerProgressionReward> rewards, Action onDone, int level) {
        this.onDone = onDone;
        this.rewards = rewards;
        // Resetting the phase lets a reused panel start again from the intro.
        phase = -1;

        gameObject.SetActive(true);

        phase1Object.SetActive(true);
        phase2Object.SetActive(false);

        continueButton.SetActive(false);

        GameEngine.Module<ISoundModule>().PlaySound(new Core.DataTypes.SoundId("SFX_Menu_LevelUp"));

        // Rewards from an earlier level-up are destroyed before the new icons are created.
        ClearItems();
        foreach (var reward in rewards) {
            CreateReward(reward);
        }

        TriggerAnimationEvent trigger;

        var playerProgression = GameEngine.Module<IProgressionModule>().PlayerProgression;

        string levelTitleMsg = I2.Loc.LocalizationManager.GetTermTranslation("Global/LevelUp/LevelReached_ID");
        // The level replaces the placeholder; for example, level 7 turns "[PLAYER_LEVEL]" into
        // "7".
        levelTitle.text = levelTitleMsg.Replace("[PLAYER_LEVEL]", level.ToString());

        // Only the menu and phase-two animators are listened to, so every step handled in
        // OnAnimationStepReached must come from one of them.
        trigger = menuAnimator.GetComponent<TriggerAnimationEvent>();
        trigger.AnimationStepReached += OnAnimationStepReached;
        animTriggers.Add(trigger);

        trigger = phase2Animator.GetComponent<TriggerAnimationEvent>();
        trigger.AnimationStepReached += OnAnimationStepReached;
        animTriggers.Add(trigger);
    }

    IEnumerator ShowLootPanel() {
        var rewardModule = GameEngine.Module<IRewardModule>();
        var inventoryModule = GameEngine.Module<IInventoryModule>();
        var lootInfo = new LootInfo();

        // Each chest reward gets its own loot roll. Every roll is merged into one LootInfo for
        // display, while its items are added to the player inventory and reported to analytics one
        // by one.
        var chestToGive = rewards.FindAll(x => x.Type == PlayerProgressionReward.EProgressionRewardType.Chest);
        foreach(var chest in chestToGive) {
            var chestLootInfo = rewardModule.GetChestRewardLoot(chest.ChestRarity);
            lootInfo.Merge(chestLootInfo);
            foreach(var loot in chestLootInfo.Items) {
                var lootItemData = inventoryModule.GetItemData(loot.ItemId);
                AnalyticsManager.LootFromRewardChest(lootItemData.Rarity, (lootItemData as CraftingItemData).CraftingItemType, loot.Quantity);
                inventoryModule.AddItemToInventory(loot.ItemId, inventoryModule.GetPlayerInventoryId(), loot.Quantity);
            }
        }

        var itemList = lootInfo.Items;
        // The sort only changes the display order, since the items are already in the inventory;
        // items go in ascending Rarity order.
        itemList.Sort((item1, item2) => inventoryModule.GetItemData(item1.ItemId).Rarity.CompareTo(inventoryModule.GetItemData(item2.ItemId).Rarity));
        foreach (var item in itemList) {
            lootPanel.ShowLootItem(inventoryModule.GetItemData(item.ItemId), item.Quantity);
            // Realtime waits keep the reveal moving even when the time scale is zero.
            yield return new WaitForSecondsRealtime(0.4f);
        }

        // The continue button appears only after every item has been revealed, so its click lands
        // in phase 3.
        continueButton.SetActive(true);
    }

    void OnAnimationStepReached(object sender, string trigger) {
        if (trigger.Equals("Phase1AnimInDone")) {
            phase = 0;

            // Started by name so OnClick can stop it by name; StopCoroutine with a string only
            // stops coroutines started with a string.
            StartCoroutine("SkipRoutine");
        } else if (trigger.Equals("Phase1AnimOutDone")) {
            phase = 2;

            phase1Object.SetActive(false);
            phase2Object.SetActive(true);
        } else if (trigger.Equals("Phase2AnimInDone")) {
            phase = 3;

            StartCoroutine(ShowLootPanel());
        } else if (trigger.Equals("Phase2AnimOutDone")) {
            // The panel hides, unsubscribes and destroys its items before onDone runs, so the
            // callback can safely reopen it.
            gameObject.SetActive(false);
            Dispose();
            if (onDone != null) {
                onDone();
            }
        }
    }

    private void CreateReward(PlayerProgressionReward reward) {
        var rewardModule = GameEngine.Module<IRewardModule>();
        
        // Reward types other than Chest and HeroSlot create no icon.
        if (reward.Type == PlayerProgressionReward.EProgressionRewardType.Chest) {
            GameObject obj = Instantiate(chestPrefab);
            obj.transform.SetParent(container.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            var chestSprite = obj.GetComponent<LevelChestItem>();
            var chestSpriteIcon = rewardModule.GetChestVisualConfig().GetHighResChestSprite(reward.ChestRarity);
            chestSprite.Init(chestSpriteIcon, reward.ChestRarity);
        }else if (reward.Type == PlayerProgressionReward.EProgressionRewardType.HeroSlot) {
            GameObject obj = Instantiate(heroSlotPrefab);
            obj.transform.SetParent(container.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            var chestSprite = obj.GetComponent<LevelHeroSlotItem>();
            chestSprite.Init();
        }
    }

    IEnumerator SkipRoutine() {
        var keydowninput = GameEngine.Module<IInputModule>();

        // Checks the EndPhase input once per frame and then acts like a click, so the player can
        // skip with either.
        while (keydowninput.IsInputUsed(Modules.AlbeTiaInput.InputRef.EndPhase) == false) {
            yield return null;
        }
        OnClick();

        yield break;
    }

    public void OnClick() {
        // Moving to phase 1 straight away means a second click or input cannot fire the outro
        // triggers again.
        if ((phase == 0)) {
            phase = 1;

            menuAnimator.SetTrigger("Outro");
            phase1Animator.SetTrigger("Outro");

            StopCoroutine("SkipRoutine");
        }
    }

    public void OnContinueButtonClick() {
        if (phase == 3) {
            // Phase 4 keeps repeated continue presses from re-triggering the outro.
            phase = 4;
            phase2Animator.SetTrigger("Outro");
        }
    }

    public void Dispose() {
        ClearItems();
        foreach(var trigger in animTriggers) {
            // A trigger's component may already be destroyed, so null entries are skipped.
            if (trigger != null) {
                trigger.AnimationStepReached -= OnAnimationStepReached;
            }
        }
        animTriggers.Clear();
    }

    void ClearItems() {
        // Destroy is deferred until the end of the frame, so destroying children while enumerating
        // them does not disturb the loop.
        foreach (Transform t in container.transform) {
            if (t != null)
                Destroy(t.gameObject);
        }
        lootPanel.ClearItems();
    }
}

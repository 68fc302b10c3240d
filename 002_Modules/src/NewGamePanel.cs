/*
 * Runs the new game slot menu. Show builds a model for each slot from the save data, subscribes to
 * each slot's select and delete events and plays the in animation; Hide unsubscribes and plays the
 * out animation. Selecting a free slot creates and selects its save, sets the default inventories
 * and moves from the main menu to the map.
 */
using Core.Enum;
using Core.Interface;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class NewGamePanel : MonoBehaviour
{
    [SerializeField]
    private List<GameSlot> gameSlots;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private TextMeshProUGUI descTxt;

    private bool canInteract;
    private List<GameSlotModel> gameSlotModels = new List<GameSlotModel>();

    /// <summary>
    /// Show and Hide need to alternate, because each Show adds handlers to every slot and only Hide
    /// or OnDestroy removes them.
    /// </summary>
    public void Show()
    {
        InitSlotModels();
        UpdateMenuDescription();
        gameObject.SetActive(true);
        animator.SetTrigger("In");
    }

    private void UpdateMenuDescription()
    {
        descTxt.gameObject.SetActive(true);

        // Any free slot clears the text; the slots-full message shows only when every slot is
        // used.
        foreach (GameSlotModel model in gameSlotModels)
        {
            if (!model.isUsed)
            {
                descTxt.text = string.Empty;
                return;
            }
        }

        descTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("MainMenuScreen/NewGame/Description_SlotsFull_ID");
    }

    private void InitSlotModels()
    {
        ISaveModule saveModule = GameEngine.Module<ISaveModule>();
        gameSlotModels.Clear();

        bool hasFreeSlot = false;
        for (int i = 0; i < gameSlots.Count; ++i)
        {
            GameSlotModel model = new GameSlotModel();
            model.slotIndex = i;
            // Slot index i maps to the enum member named SLOT_i, so 2 maps to SLOT_2. Enum.Parse
            // throws when no such member exists, so each slot in the list needs a matching member.
            model.slot = (ESlots)System.Enum.Parse(typeof(ESlots), "SLOT_" + i);
            model.isUsed = saveModule.GameSave.IsSlotUsed(model.slot);

            if (!model.isUsed)
            {
                hasFreeSlot = true;
            }

            gameSlotModels.Add(model);

            gameSlots[i].OnSelectSlotEvent += OnSelectSlotEvent;
            gameSlots[i].OnDeleteSlotEvent += OnDeleteSlotEvent;
            gameSlots[i].SetModel(model);
        }

        // The new game analytics event is sent only when at least one slot is free.
        if (hasFreeSlot)
        {
            AnalyticsManager.FTUENewGameCompleted();
        }
    }

    public void Hide()
    {
        ClearSelectSlotEvents();
        animator.SetTrigger("Out");
    }

    public void OnFadeInDone()
    {
        canInteract = true;
    }

    public void OnFadeOutDone()
    {
        gameObject.SetActive(false);
    }

    private void ClearSelectSlotEvents()
    {
        for (int i = 0; i < gameSlots.Count; ++i)
        {
            gameSlots[i].OnSelectSlotEvent -= OnSelectSlotEvent;
            gameSlots[i].OnDeleteSlotEvent -= OnDeleteSlotEvent;
        }
    }

    public void OnDestroy()
    {
        ClearSelectSlotEvents();
    }

    private void OnDeleteSlotEvent(GameSlotModel gameSlotModel)
    {
        UpdateMenuDescription();
        AnalyticsManager.SlotDeletedCompleted();
    }

    private void OnSelectSlotEvent(GameSlotModel gameSlotModel)
    {
        // A used slot is ignored here; only an empty slot starts a new game.
        if (gameSlotModel.isUsed)
        {
            return;
        }

        GameEngine.Module<ISaveModule>().CreateSlotSave(gameSlotModel.slot);
        GameEngine.Module<ISaveModule>().SelectedSlot = gameSlotModel.slot;
        GameEngine.Module<Modules.Inventory.IInventoryModule>().SetDefaultInventories();
        AnalyticsManager.SlotSavedCompleted();

        MainMenuScreen mainMenuScreen = GameEngine.Module<IScreenModule>().GetScreen<MainMenuScreen>(EScreen.MainMenu);
        mainMenuScreen.HideMainMenuAndEnterMap();
    }
}

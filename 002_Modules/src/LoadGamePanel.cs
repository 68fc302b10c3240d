/*
 * Load-game panel that builds a fresh model for each slot view when shown and listens for slot
 * selection. For a used slot, it stores that slot as the selected save slot and asks the main menu
 * screen to leave for the map. Hide only triggers the Out animation; OnFadeOutDone deactivates the
 * panel.
 */
using Core.Interface;
using System.Collections.Generic;
using UnityEngine;

public class LoadGamePanel : MonoBehaviour {
    [SerializeField] private List<GameSlot> gameSlots;
    [SerializeField] private Animator animator;
    
    private bool canInteract;

    private List<GameSlotModel> gameSlotModels = new List<GameSlotModel>();

    public void Show() {
        InitSlotModels();
        gameObject.SetActive(true);
        animator.SetTrigger("In");
    }

    private void InitSlotModels() {
        var saveModule = GameEngine.Module<ISaveModule>();
        gameSlotModels.Clear();
        for (int i = 0; i  < gameSlots.Count; i++) {
            var slotModel = new GameSlotModel();
            slotModel.slotIndex = i;
            // The slot enum value is found by name from the list index; for example, index 2
            // parses ESlots.SLOT_2. Enum.Parse throws if the enum has no matching member, so the
            // list may not hold more slots than that.
            slotModel.slot = (ESlots)System.Enum.Parse(typeof(ESlots), "SLOT_" + i);
            slotModel.isUsed = saveModule.GameSave.IsSlotUsed(slotModel.slot);
            slotModel.lastQuest = string.Empty;
            slotModel.overallProgression = 0f;
            slotModel.playerLvl = 1;
            gameSlotModels.Add(slotModel);
            // Removing before adding keeps one subscription per slot when Show runs again.
            gameSlots[i].OnSelectSlotEvent -= OnSelectSlotEvent;
            gameSlots[i].OnSelectSlotEvent += OnSelectSlotEvent;
            gameSlots[i].SetModel(slotModel);
        }
    }

    private void OnSelectSlotEvent(GameSlotModel gameSlotModel) {
        if (gameSlotModel.isUsed) {
            GameEngine.Module<ISaveModule>().SelectedSlot = gameSlotModel.slot;
            var mainMenuScreen = GameEngine.Module<IScreenModule>().GetScreen<MainMenuScreen>(Core.Enum.EScreen.MainMenu);
            mainMenuScreen.HideMainMenuAndEnterMap();
        }
    }

    public void Hide() {        
        animator.SetTrigger("Out");
    }

    private void ClearSelectSlotEvents() {
        for(int i = 0; i < gameSlots.Count; i++) {
            gameSlots[i].OnSelectSlotEvent -= OnSelectSlotEvent;
        }
    }

    public void OnDestroy() {
        ClearSelectSlotEvents();
    }

    public void OnFadeInDone(){
        canInteract = true;
    }

    public void OnFadeOutDone(){
        gameObject.SetActive(false);
    }
}

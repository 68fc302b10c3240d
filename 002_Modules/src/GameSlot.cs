/*
 * Shows one save slot and runs its two-step delete. The owner passes a GameSlotModel through
 * SetModel, and the click handlers change that model and then call UpdateSlot to show the matching
 * state object, so SetModel must come before any click. Delete only arms on a used slot. Confirm
 * clears the flags, deletes the save through the save module and raises OnDeleteSlotEvent, while
 * cancel just disarms.
 */
using Core.Interface;
using System;
using UnityEngine;

public class GameSlot : MonoBehaviour {

    [SerializeField] private GameObject emptyState;
    [SerializeField] private GameObject usedState;
    [SerializeField] private GameObject deleteState;

    private GameSlotModel model;

    public void SetModel(GameSlotModel model) {
        this.model = model;
        UpdateSlot();
    }

    private void UpdateSlot() {
        if(model != null) {
            // The empty object shows when the slot is unused, the used object when it is used and
            // not deleting, and the delete object while deleting; missing objects are skipped.
            if(emptyState != null) { emptyState.SetActive(!model.isUsed); }
            if(usedState != null) { usedState.SetActive(model.isUsed && !model.deleteMode); }
            if(deleteState != null) { deleteState.SetActive(model.deleteMode); }
        }
    }

    public void OnSelectSlotClick() {
        OnSelectSlotEvent(model);
    }

    public void OnDeleteSlotClick() {
        if (model.isUsed) {
            model.deleteMode = true;
            UpdateSlot();
        }
    }

    public void OnConfirmDeleteSlotClick() {
        if(model.deleteMode) {
            model.isUsed = false;
            model.deleteMode = false;
            GameEngine.Module<ISaveModule>().DeleteSlotSave(model.slot);
            UpdateSlot();
            OnDeleteSlotEvent(model);
        }
    }

    public void OnCancelDeleteSlotClick() {
        if(model.deleteMode) {
            model.deleteMode = false;
            UpdateSlot();
        }
    }

    /// <summary>
    /// Empty delegates let these events fire with no subscribers.
    /// </summary>
    public event Action<GameSlotModel> OnSelectSlotEvent = delegate { };
    public event Action<GameSlotModel> OnDeleteSlotEvent = delegate { };
}

public class GameSlotModel {
    public int slotIndex;
    public ESlots slot;
    public bool isUsed;
    public string lastQuest;
    public int playerLvl;
    public int playerXP;
    public float overallProgression;
    public bool deleteMode;
}

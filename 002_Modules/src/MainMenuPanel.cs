/*
 * Main menu button panel whose interactable states come from a MainMenuPanelModel. Show builds
 * that model from the save data, applies it, activates the panel and plays In. Hide plays Out
 * until OnFadeOutDone deactivates the panel.
 */
using Core.Interface;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuPanel : MonoBehaviour {
    [SerializeField] private Button resumeButton;
    [SerializeField] private Button newGameButton;
    [SerializeField] private Button loadGameButton;
    [SerializeField] private Button optionsButton;

    [SerializeField] private Animator animator;


    private MainMenuPanelModel model;

    /// <summary>
    /// Applies the defaults at startup so the buttons have valid states before Show.
    /// </summary>
    public void Awake() {
        UpdateButtons();
    }

    public void SetModel(MainMenuPanelModel model) {
        this.model = model;
        UpdateButtons();
    }

    private void UpdateButtons() {
        // Before any model is set, only the new game and options buttons are usable.
        if(model != null) {
            resumeButton.interactable = model.canResume;
            loadGameButton.interactable = model.canLoad;
            optionsButton.interactable = true;
        } else {
            resumeButton.interactable = false;
            newGameButton.interactable = true;
            loadGameButton.interactable = false;
            optionsButton.interactable = true;
        }
    }


    public void Show() {
        var saveModule = GameEngine.Module<ISaveModule>();
        // Load needs at least one used slot, and resume needs a last selected slot other than
        // NONE.
        var invitePanelModel = new MainMenuPanelModel {
            canLoad = saveModule.GameSave.HasOneSlotUsed(),
            canResume = saveModule.GameSave.LastSelectedSlot != ESlots.NONE
        };
        SetModel(invitePanelModel);
        gameObject.SetActive(true);
        animator.SetTrigger("In");
    }

    public void Hide() {
        animator.SetTrigger("Out");
    }

    public void OnFadeInDone() {
     
    }

    public void OnFadeOutDone() {
        gameObject.SetActive(false);
    }
}

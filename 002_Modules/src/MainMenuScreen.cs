using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Vfx;
using System.Collections;
using UnityEngine;

public class MainMenuScreen : AnimateScreenBehaviour, IScreen {

    [SerializeField]
    private Animator menuAnimator;
    [SerializeField]
    private TriggerAnimationEvent menuTriggerAnimationEvent;

    public GameObject GameObject => gameObject;

    private ILoader loader;

    public Coroutine Hide() {

        if(vfxTest != null) {
            vfxTest.Dispose(true);
            vfxTest = null;
        }

        return null;
    }

    public void HideImmediate() {

    }

    private VfxObject vfxTest;
    private bool newGamePanelOpened;
    private bool loadGamePanelOpened;
    [SerializeField] private MainMenuPanel mainMenuPanel;
    [SerializeField] private NewGamePanel newGamePanel;
    [SerializeField] private LoadGamePanel loadGamePanel;

    private MainMenuPanelModel mainMenuPanelModel;

    public Coroutine Show(params object[] param) {
        var saveModule = GameEngine.Module<ISaveModule>();
        mainMenuPanelModel = new MainMenuPanelModel {
            canLoad = saveModule.GameSave.HasOneSlotUsed(),
            canResume = saveModule.GameSave.LastSelectedSlot != ESlots.NONE
        };
        mainMenuPanel.SetModel(mainMenuPanelModel);
        return null;
    }

    public Coroutine ShowImmediate(params object[] param) {
        return Show(param);
    }

    private void ClearMainMusic() {
        GameEngine.Module<ISoundModule>().UnloadSoundBank(new SoundBankId("MainMenu"));
    }

    public override void OnDestroy() {
        base.OnDestroy();
        Hide();
    }

    public void InitLoader(ILoader loader) {
        this.loader = loader;
        this.loader.OnLoadProgress += OnLoadProgress;
        this.loader.OnLoadComplete += OnLoadComplete;
    }

    private void OnLoadComplete() {
        UpdateProgress(1f);
        AnimateIn();
        if(menuAnimator != null) {
            menuTriggerAnimationEvent.AnimationStepReached += OnMenuTrigger;
            menuAnimator.SetTrigger("In");
        }
    }

    private void OnMenuTrigger(object sender, string trigger) {
        if (trigger == "OnIntroDone") {
            menuTriggerAnimationEvent.AnimationStepReached -= OnMenuTrigger;
            mainMenuPanel.Show();
        }
    }

    public void HideMainMenuAndEnterMap() {
        AnimateOut(() => {
            if(GameEngine.Module<IProgressionModule>().QuestProgression.IsIntroScreenShown()) {
                RateGameManager.ResetConsecutiveQuestCount();

                RateGameManager.ResetConsecutiveQuestCount();
                GameEngine.Module<IGameSessionModule>().EnterMap();
            } else {
                StartCoroutine(ShowIntroScreen());
            }
        });
    }

    private void OnLoadProgress(float progress) {
        UpdateProgress(progress);
    }

    public void UpdateProgress(float percentProgress) {

    }

    public void OnResumeButtonClick() {
        var saveModule = GameEngine.Module<ISaveModule>();
        saveModule.SelectedSlot = saveModule.GameSave.LastSelectedSlot;
        HideMainMenuAndEnterMap();
    }

    public void OnNewGameButtonClick() {
        newGamePanel.Show();
        newGamePanelOpened = true;
        mainMenuPanel.Hide();
    }

    public void OnLoadGameButtonClick() {
        loadGamePanel.Show();
        loadGamePanelOpened = true;
        mainMenuPanel.Hide();
    }

    public void OnOptionsButtonClick() {
        AnimateOut(() => StartCoroutine(ShowOption()));
    }

    private IEnumerator ShowIntroScreen() {
        var screenModule = GameEngine.Module<IScreenModule>();
        yield return screenModule.LoadScreen(EScreen.IntroductionScreen);
        screenModule.ShowScreen(EScreen.IntroductionScreen);
    }

    private IEnumerator ShowOption() {
        AnalyticsManager.OpenOptions();
        var screenModule = GameEngine.Module<IScreenModule>();
        yield return screenModule.LoadScreen(EScreen.Option);
        var optionScreen = screenModule.GetScreen<OptionScreen>(EScreen.Option);
        optionScreen.OnCloseRequest += OnCloseOptionRequest;
        screenModule.ShowScreen(EScreen.Option);
    }

    private void OnCloseOptionRequest() {
        var screenModule = GameEngine.Module<IScreenModule>();
        var optionScreen = screenModule.GetScreen<OptionScreen>(EScreen.Option);
        optionScreen.OnCloseRequest -= OnCloseOptionRequest;
        screenModule.UnloadScreen(EScreen.Option);
        AnimateIn();
    }

    public void OnSlotClick(GameSlotButton slotButton) {

    }

    public void OnBackClick() {
        if (newGamePanelOpened) {
            mainMenuPanel.Show();
            newGamePanel.Hide();

        } else if (loadGamePanelOpened) {
            mainMenuPanel.Show();
            loadGamePanel.Hide();

        }
        newGamePanelOpened = false;
        loadGamePanelOpened = false;
    }

    public void OnQuitClick() {
#if UNITY_STANDALONE
        System.Diagnostics.Process.GetCurrentProcess().Kill();
#endif
    }
}

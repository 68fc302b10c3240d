/*
 * Runs the video and language settings. Awake copies the saved settings into the saved* fields and
 * builds the resolution list, using a default entry when none is supported. It then positions each
 * slider and wires its listeners. Edits go to working fields: the quality preset and display mode
 * apply at once, and the language switches through a coroutine. A resolution applies when a drag
 * ends and must then be kept or reverted through the confirmation popup. SaveChanges writes the
 * working fields to the save; CancelChanges restores the saved quality, resolution and language.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Enum;
using Core.Interface;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VideoPanel : MonoBehaviour
{
    [Header("Graphic Preset")]
    [SerializeField]
    private Slider graphicPresetSlider;
    [SerializeField]
    private Localize currentGraphicPresetLabel;
    [SerializeField]
    private Localize minGraphicPresetLabel;
    [SerializeField]
    private Localize maxGraphicPresetLabel;
    [SerializeField]
    private GraphicSettingsConfig graphicSettingsConfig;

    [Header("Display Mode")]
    [SerializeField]
    private Slider displayModeSlider;
    [SerializeField]
    private Localize currentDisplayModeLabel;

    [Header("Resoltution")]
    [SerializeField]
    private Slider resolutionSlider;
    [SerializeField]
    private SliderDragEvents resolutionSliderEvents;
    [SerializeField]
    private TextMeshProUGUI currentResolutionLabel;
    [SerializeField]
    private TextMeshProUGUI minResolutionLabel;
    [SerializeField]
    private TextMeshProUGUI maxResolutionLabel;
    [SerializeField]
    private ResolutionConfirmationPopup resolutionPopup;

    [Header("Language")]
    [SerializeField]
    private GameObject languageGroup;
    [SerializeField]
    private Slider languageSlider;

    /// <summary>
    /// Snapshot taken in Awake; it sets the starting slider positions and is what CancelChanges
    /// restores.
    /// </summary>
    private int savedGraphicPreset;
    private bool savedIsFullscreen;
    private int savedResolutionHeight;
    private int savedResolutionWidth;
    private string savedLanguage;

    /// <summary>
    /// Working values that SaveChanges persists. graphicPreset is a QualitySettings index, not a
    /// slider position, and the resolution pair changes only when the popup's Keep is chosen.
    /// </summary>
    private int graphicPreset;
    private bool isFullscreen;
    private int resolutionHeight;
    private int resolutionWidth;
    private string language;

    private ISaveModule saveModule;
    private List<Resolution> availableResolutions = new List<Resolution>();

    public void Awake()
    {
        saveModule = GameEngine.Module<ISaveModule>();
        savedGraphicPreset = saveModule.GameSave.SettingsSave.GraphicPreset;
        savedIsFullscreen = saveModule.GameSave.SettingsSave.FullScreen;
        savedResolutionHeight = saveModule.GameSave.SettingsSave.ScreenResolutionHeight;
        savedResolutionWidth = saveModule.GameSave.SettingsSave.ScreenResolutionWidth;
        savedLanguage = saveModule.GameSave.SettingsSave.Language;

        availableResolutions = ResolutionUtil.GetSupportedResolutions();
        // The fallback keeps the list non-empty, so index 0 and Count - 1 are valid in
        // SetResolutionSlider.
        if (availableResolutions.Count == 0)
        {
            availableResolutions.Add(new Resolution()
                {
                    width = ResolutionUtil.DEFAULT_WIDTH,
                    height = ResolutionUtil.DEFAULT_HEIGHT
                });
        }

        // Each setter assigns the slider value before adding its listener, so setting up runs none
        // of the change handlers.
        SetGraphicPresetSlider();
        SetResolutionSlider();
        SetLanguageSlider();
        SetDisplaymodeSlider();
    }

    private void OnGraphicPresetValueChange()
    {
        int sliderIndex = (int) graphicPresetSlider.value;
        // The slider position indexes QualityLevels. For example, with levels at QualitySettings
        // indices 0, 2 and 5, slider position 1 gives preset 2.
        graphicPreset = graphicSettingsConfig.QualityLevels[sliderIndex].IndexInQualitySettings;
        currentGraphicPresetLabel.Term = graphicSettingsConfig.QualityLevels[sliderIndex].LevelLocId;
        // Applied immediately for preview; CancelChanges resets it to the saved preset.
        GraphicsUtil.SetQualityLevel(graphicPreset);
    }

    private void OnResolutionValueChange()
    {
        Resolution selectedResolution = availableResolutions[(int) resolutionSlider.value];
        // Only the label follows the slider while dragging; the resolution applies on drag end.
        currentResolutionLabel.text = ResolutionUtil.GetResolutionString(selectedResolution);
    }

    private void ResolutionSliderEventsOnOnSliderDragEnd()
    {
        Resolution newResolution = availableResolutions[(int) resolutionSlider.value];
        // Compared with the last kept working resolution, not the saved one, so returning to it
        // opens no popup.
        if (newResolution.height == resolutionHeight && newResolution.width == resolutionWidth)
        {
            // nothing to do
            return;
        }

        // Applied before asking, so the player sees the new resolution during the countdown.
        Screen.SetResolution(newResolution.width, newResolution.height, isFullscreen);
        resolutionPopup.Show();
    }

    private void ResolutionPopup_OnRevertResolutionChange()
    {
        // Moving the slider back also refreshes the label through OnResolutionValueChange.
        resolutionSlider.value = availableResolutions.FindIndex(x => x.height == resolutionHeight && x.width == resolutionWidth);
        Screen.SetResolution(resolutionWidth,resolutionHeight,isFullscreen);
    }

    private void ResolutionPopup_OnKeepResolutionChange()
    {
        // Reads the slider again, which still holds the resolution the popup was shown for.
        Resolution newResolution = availableResolutions[(int) resolutionSlider.value];
        resolutionHeight = newResolution.height;
        resolutionWidth = newResolution.width;
    }

    private void OnDisplayModeValueChanged()
    {
        // Slider value 1 means fullscreen and any other value means windowed; the mode is applied
        // with the current working resolution.
        isFullscreen = ((int) displayModeSlider.value) == 1;
        currentDisplayModeLabel.Term = isFullscreen
            ? "OptionsScreen/Video/DisplayMode/FullScreen_ID"
            : "OptionsScreen/Video/DisplayMode/Windowed_ID";
        Screen.SetResolution(resolutionWidth, resolutionHeight, isFullscreen);
    }

    private void OnLanguageValueChange()
    {
        // Disabled until the switch coroutine ends, so a second change cannot start mid-switch.
        languageSlider.interactable = false;
        // Uses the same language list and order that SetLanguageSlider used to place the slider.
        language = LocalizationManager.GetAllLanguages(true)[(int) languageSlider.value];
        GameEngine.CoroutineRunner.Invoke(ChangeLanguageRoutine(language));
    }

    private IEnumerator ChangeLanguageRoutine(string language)
    {
        // Fonts for the new language load before the current language is set and screens are
        // notified.
        yield return GameEngine.Module<IScreenModule>().FontSwitchingSystem.SwitchLanguageFonts(language);
        LocalizationManager.CurrentLanguage = language;
        GameEngine.Module<IScreenModule>().NotifyLanguageChanged();
        // Waits one more frame before the slider accepts input again.
        yield return null;
        languageSlider.interactable = true;
    }

    private void SetGraphicPresetSlider()
    {
        int maxSliderIndex = graphicSettingsConfig.QualityLevels.Count - 1;
        graphicPresetSlider.maxValue = maxSliderIndex;
        // Finds the slider position whose QualitySettings index matches the saved preset.
        int savedSliderIndex = graphicSettingsConfig.QualityLevels.FindIndex(x => x.IndexInQualitySettings == savedGraphicPreset);

        graphicPresetSlider.value = savedSliderIndex;
        graphicPreset = savedGraphicPreset;
        minGraphicPresetLabel.Term = graphicSettingsConfig.QualityLevels[0].LevelLocId;
        maxGraphicPresetLabel.Term = graphicSettingsConfig.QualityLevels[maxSliderIndex].LevelLocId;
        currentGraphicPresetLabel.Term = graphicSettingsConfig.QualityLevels[savedSliderIndex].LevelLocId;

        graphicPresetSlider.onValueChanged.AddListener(a => { OnGraphicPresetValueChange(); });
    }

    private void SetResolutionSlider()
    {
        int maxSliderIndex = availableResolutions.Count - 1;
        resolutionSlider.maxValue = maxSliderIndex;
        // If the saved pair is not in the list, FindIndex gives -1 and the slider clamps it to its
        // minimum.
        resolutionSlider.value = availableResolutions.FindIndex(x => x.height == savedResolutionHeight && x.width == savedResolutionWidth);

        minResolutionLabel.text = ResolutionUtil.GetResolutionString(availableResolutions[0]);
        maxResolutionLabel.text = ResolutionUtil.GetResolutionString(availableResolutions[maxSliderIndex]);
        currentResolutionLabel.text = ResolutionUtil.GetResolutionString(availableResolutions[(int)resolutionSlider.value]);
        resolutionHeight = savedResolutionHeight;
        resolutionWidth = savedResolutionWidth;
        resolutionSlider.onValueChanged.AddListener(a => OnResolutionValueChange());
        // These subscriptions are removed again in OnDestroy.
        resolutionSliderEvents.OnSliderDragEnd += ResolutionSliderEventsOnOnSliderDragEnd;
        resolutionPopup.OnRevertResolutionChange += ResolutionPopup_OnRevertResolutionChange;
        resolutionPopup.OnKeepResolutionChange += ResolutionPopup_OnKeepResolutionChange;
    }

    private void SetLanguageSlider()
    {
        language = savedLanguage;
        // During an active game the language row is hidden and gets no listener, so language stays
        // at the saved value and SaveChanges writes it back unchanged.
        if (GameEngine.Module<IGameSessionModule>().IsGameActive)
        {
            languageGroup.SetActive(false);
            return;
        }

        int maxSliderIndex = LocalizationManager.GetAllLanguages(true).Count - 1;
        languageSlider.maxValue = maxSliderIndex;
        languageSlider.value = LocalizationManager.GetAllLanguages(true).IndexOf(savedLanguage);

        languageSlider.onValueChanged.AddListener(a => { OnLanguageValueChange(); });
    }

    private void SetDisplaymodeSlider()
    {
        // The slider's value 1 stands for fullscreen, the same mapping OnDisplayModeValueChanged
        // reads back.
        displayModeSlider.value = savedIsFullscreen ? 1 : 0;
        isFullscreen = savedIsFullscreen;
        currentDisplayModeLabel.Term = savedIsFullscreen
            ? "OptionsScreen/Video/DisplayMode/FullScreen_ID"
            : "OptionsScreen/Video/DisplayMode/Windowed_ID";
        displayModeSlider.onValueChanged.AddListener(a => { OnDisplayModeValueChanged(); });
    }

    public void SaveChanges()
    {
        // Only the kept resolution is stored, not one still waiting in the popup.
        saveModule.GameSave.SettingsSave.GraphicPreset = graphicPreset;
        saveModule.GameSave.SettingsSave.ScreenResolutionHeight = resolutionHeight;
        saveModule.GameSave.SettingsSave.ScreenResolutionWidth = resolutionWidth;
        saveModule.GameSave.SettingsSave.FullScreen = isFullscreen;
        saveModule.GameSave.SettingsSave.Language = language;
        saveModule.SaveGameSave();
        // graphicPreset is an IndexInQualitySettings value, so the level is looked up by that
        // value rather than by its position in QualityLevels.
        AnalyticsManager.SaveSettings(resolutionWidth, resolutionHeight, language, isFullscreen, graphicSettingsConfig.QualityLevels.Find(x => x.IndexInQualitySettings == graphicPreset).Id.ToLower());
    }

    public void CancelChanges()
    {
        // Restores the applied settings only; the working fields and slider positions keep their
        // edited values.
        GraphicsUtil.SetQualityLevel(savedGraphicPreset);
        ResolutionUtil.SetSavedResolution();
        // The saved language is re-applied even when it never changed.
        GameEngine.CoroutineRunner.Invoke(RevertLanguageRoutine(savedLanguage));
    }

    private IEnumerator RevertLanguageRoutine(string language)
    {
        // Same order as ChangeLanguageRoutine, without touching the slider.
        yield return GameEngine.Module<IScreenModule>().FontSwitchingSystem.SwitchLanguageFonts(language);
        LocalizationManager.CurrentLanguage = language;
        GameEngine.Module<IScreenModule>().NotifyLanguageChanged();
    }

    private void OnDestroy()
    {
        // RemoveAllListeners is used because the listeners were added as lambdas that are not
        // stored and cannot be removed one by one.
        displayModeSlider.onValueChanged.RemoveAllListeners();
        languageSlider.onValueChanged.RemoveAllListeners();
        graphicPresetSlider.onValueChanged.RemoveAllListeners();
        resolutionSlider.onValueChanged.RemoveAllListeners();

        resolutionSliderEvents.OnSliderDragEnd -= ResolutionSliderEventsOnOnSliderDragEnd;
        resolutionPopup.OnRevertResolutionChange -= ResolutionPopup_OnRevertResolutionChange;
        resolutionPopup.OnKeepResolutionChange -= ResolutionPopup_OnKeepResolutionChange;
    }
}

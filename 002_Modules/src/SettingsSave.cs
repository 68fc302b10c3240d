/*
 * Player settings: volumes, language, keyboard layout, graphics preset and display mode. Every
 * setter stores the value and raises DataHasChanged. The full-screen and resolution setters also
 * write straight to PlayerPrefs and flush it, so those three values persist apart from the save
 * file. The constructor seeds defaults from PlayerPrefs, the quality settings and the current
 * localization language.
 */
using System;
using UnityEngine;
using I2.Loc;

[Serializable]
public class SettingsSave : SaveData
{
    [SerializeField] private bool fullScreen;
    [SerializeField] private int graphicPreset;

    /// <summary>
    /// SetDefault in the constructor replaces these initial values, and a missing PlayerPrefs key
    /// gives -1 instead.
    /// </summary>
    [SerializeField] private int screenResolutionHeight = 99999;
    [SerializeField] private int screenResolutionWidth = 99999;

    [SerializeField] private string language = string.Empty;

    [SerializeField] private bool isQwerty = true;

    /// <summary>
    /// Volumes are stored exactly as given, with no clamping, and each one starts at 100.
    /// </summary>
    [SerializeField] private int musicVolume = 100;
    [SerializeField] private int sfxVolume = 100;
    [SerializeField] private int ambianceVolume = 100;


    public int MusicVolume
    {
        get { return musicVolume; }
        set { musicVolume = value;
            DataHasChanged();
        }
    }
    public int SfxVolume
    {
        get { return sfxVolume; }
        set { sfxVolume = value;
            DataHasChanged();
        }
    }
    public int AmbianceVolume
    {
        get { return ambianceVolume; }
        set { ambianceVolume = value;
            DataHasChanged();
        }
    }

    public SettingsSave()
    {
        SetDefault();
    }

    private void SetDefault()
    {
        // The PlayerPrefs read two lines below overrides this value, with 1 (full screen) as its
        // default when nothing was stored.
        fullScreen = Screen.fullScreen;
        screenResolutionWidth = PlayerPrefs.GetInt(ResolutionUtil.SAVE_RESOLUTION_WIDTH, -1);
        screenResolutionHeight = PlayerPrefs.GetInt(ResolutionUtil.SAVE_RESOLUTION_HEIGHT, -1);
        fullScreen = PlayerPrefs.GetInt(ResolutionUtil.SAVE_RESOLUTION_FULLSCREEN, 1) == 1;
        graphicPreset = QualitySettings.GetQualityLevel();
        // If the localization manager has no current language yet, the system language chooses
        // one.
        language = LocalizationManager.CurrentLanguage;
        isQwerty = true;

        if(string.IsNullOrEmpty(language))
            language = GetDefaultLanguage();
    }

    /// <summary>
    /// Maps the OS language to a localization language name. All three Chinese variants map to
    /// "Simplified Chinese", Portuguese maps to the Brazilian variant, and every unlisted language
    /// falls back to "English".
    /// </summary>
    private string GetDefaultLanguage()
    {
        switch (Application.systemLanguage)
        {           
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
            case SystemLanguage.Chinese:
                return "Simplified Chinese";
            case SystemLanguage.French:
                return "French";
            case SystemLanguage.German:
                return "German";            
            case SystemLanguage.Portuguese:
                return "Portuguese (Brazil)";
            case SystemLanguage.Russian:
                return "Russian";            
            case SystemLanguage.Spanish:
                return "Spanish";
            default:
                return "English";
        }
    }

    public bool FullScreen
    {
        get => fullScreen;
        set
        {
            fullScreen = value;
            // Stored as 1 or 0 and saved immediately, which matches the read in SetDefault.
            PlayerPrefs.SetInt(ResolutionUtil.SAVE_RESOLUTION_FULLSCREEN, fullScreen ? 1 : 0);
            PlayerPrefs.Save();
            DataHasChanged();
        }
    }

    public bool IsQwerty
    {
        get => isQwerty;
        set
        {
            isQwerty = value;
            DataHasChanged();
        }
    }

    public int ScreenResolutionHeight
    {
        get => screenResolutionHeight;
        set
        {
            screenResolutionHeight = value;
            // Written and flushed at once, so SetDefault reads this value back in the next
            // SettingsSave that is constructed.
            PlayerPrefs.SetInt(ResolutionUtil.SAVE_RESOLUTION_HEIGHT, screenResolutionHeight);
            PlayerPrefs.Save();
            DataHasChanged();
        }
    }

    public int ScreenResolutionWidth
    {
        get => screenResolutionWidth;
        set
        {
            screenResolutionWidth = value;            
            PlayerPrefs.SetInt(ResolutionUtil.SAVE_RESOLUTION_WIDTH, screenResolutionWidth);
            PlayerPrefs.Save();
            DataHasChanged();
        }
    }

    public int GraphicPreset
    {
        get => graphicPreset;
        set
        {
            graphicPreset = value;
            DataHasChanged();
        }
    }

    public string Language
    {
        get => language;
        set
        {
            language = value;
            DataHasChanged();
        }
    }
}

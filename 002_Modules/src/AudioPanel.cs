/*
 * Lets the player adjust the music, ambiance and sound effect volumes with live preview, then
 * either keep or roll back the changes. Awake reads the current modifiers from the sound module as
 * a baseline, puts them on the sliders and runs SetVolumeForGroup for each group so the labels and
 * working fields match. While the panel is open, each slider change goes to the sound module
 * straight away and is applied to sounds already playing. SaveChanges writes the working values to
 * the settings save and to analytics. CancelChanges puts the baseline back.
 */
using Core.Interface;
using Modules.Sound;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AudioPanel : MonoBehaviour
{
    [SerializeField] private Slider                         musicSlider;
    [SerializeField] private Slider                         ambianceSlider;
    [SerializeField] private Slider                         sfxSlider;
    
    [SerializeField] private TextMeshProUGUI                musicVolumeLabel;
    [SerializeField] private TextMeshProUGUI                ambianceVolumeLabel;
    [SerializeField] private TextMeshProUGUI                sfxVolumeLabel;
    
    /// <summary>
    /// The saved values are read once in Awake and are what CancelChanges restores; SaveChanges
    /// does not update them.
    /// </summary>
    private int savedMusicVolume;
    private int savedAmbianceVolume;
    private int savedSfxVolume;
    /// <summary>
    /// Working values: the last slider values read by SetVolumeForGroup, and the ones SaveChanges
    /// persists.
    /// </summary>
    private int musicVolume;
    private int ambianceVolume;
    private int sfxVolume;

    private ISoundModule soundModule;
    private ISaveModule saveModule;
    
    public void Awake()
    {
        soundModule = GameEngine.Module<ISoundModule>();
        saveModule = GameEngine.Module<ISaveModule>();
        
        savedMusicVolume = soundModule.GetVolumeModifier(ESoundType.Music);
        savedAmbianceVolume = soundModule.GetVolumeModifier(ESoundType.Ambiance);
        savedSfxVolume = soundModule.GetVolumeModifier(ESoundType.Sfx);
        
        musicSlider.value = savedMusicVolume;
        ambianceSlider.value = savedAmbianceVolume;
        sfxSlider.value = savedSfxVolume;

        // A Unity Slider raises no change event when its value does not change, so these explicit
        // calls set the labels and working fields even when the slider already held the saved
        // value.
        SetVolumeForGroup((int)ESoundType.Music);
        SetVolumeForGroup((int)ESoundType.Ambiance);
        SetVolumeForGroup((int)ESoundType.Sfx);
    }

    /// <summary>
    /// The group comes in as an int and is cast to ESoundType. The slider float is truncated to an
    /// int, so 7.8 becomes 7, and that value goes to the sound module, the working field and the
    /// label. An unknown group only logs a warning.
    /// </summary>
    public void SetVolumeForGroup(int soundType)
    {
        switch ((ESoundType)soundType)
        {
            case ESoundType.Music:
                musicVolume = (int)musicSlider.value;
                soundModule.SetVolumeModifier(ESoundType.Music, musicVolume);
                musicVolumeLabel.text = musicVolume.ToString();
                break;
            case ESoundType.Ambiance:
                ambianceVolume = (int)ambianceSlider.value;
                soundModule.SetVolumeModifier(ESoundType.Ambiance, ambianceVolume);
                ambianceVolumeLabel.text = ambianceVolume.ToString();
                break;
            case ESoundType.Sfx:
                sfxVolume = (int)sfxSlider.value;
                soundModule.SetVolumeModifier(ESoundType.Sfx, sfxVolume);
                sfxVolumeLabel.text = sfxVolume.ToString();
                break;
            default:
                Debug.LogWarning($"Couldn't find group {soundType}");
                break;
        }
        // Runs for every group, including the warning case, so playing sounds pick up the new
        // modifier at once.
        soundModule.UpdatePlayingSounds();
    }

    /// <summary>
    /// Persists the working values, not the baseline read on Awake.
    /// </summary>
    public void SaveChanges()
    {
        saveModule.GameSave.SettingsSave.MusicVolume = musicVolume;
        saveModule.GameSave.SettingsSave.AmbianceVolume = ambianceVolume;
        saveModule.GameSave.SettingsSave.SfxVolume = sfxVolume;
        
        saveModule.SaveGameSave();
        
        AnalyticsManager.SaveAudioSettings(musicVolume, ambianceVolume, sfxVolume);
    }

    public void CancelChanges()
    {
        // The sound module and the sliders are restored to the values read on Awake; a slider
        // that changes runs SetVolumeForGroup, which restores its label and volume field.
        soundModule.SetVolumeModifier(ESoundType.Music, savedMusicVolume);
        soundModule.SetVolumeModifier(ESoundType.Ambiance, savedAmbianceVolume);
        soundModule.SetVolumeModifier(ESoundType.Sfx, savedSfxVolume);
        musicSlider.value = savedMusicVolume;
        ambianceSlider.value = savedAmbianceVolume;
        sfxSlider.value = savedSfxVolume;
        // Restoring the modifiers alone would not affect sounds already playing; this call applies
        // them.
        soundModule.UpdatePlayingSounds();
    }
}

/*
 * Lets the player choose a QWERTY or AZERTY layout. The input module switches right away, and the
 * panel swaps the keyboard diagram, the arrow buttons and the localized shortcut labels to match.
 * Awake reads the saved layout as a baseline. The arrow clicks change the working flag, the UI and
 * the input together. SaveChanges persists the working flag and reports it to analytics;
 * CancelChanges reverts all three to the baseline.
 */
using I2.Loc;
using UnityEngine;

public class ControlsPanel : MonoBehaviour
{
    [SerializeField] private GameObject         qwerty;
    [SerializeField] private GameObject         azerty;
    [SerializeField] private GameObject         leftArrow;
    [SerializeField] private GameObject         rightArrow;
    [SerializeField] private Localize           cameraViewShortcut;
    [SerializeField] private Localize           cameraMoveShortcut;

    /// <summary>
    /// savedIsQwerty is read once in Awake and used only by CancelChanges; isQwerty is the choice
    /// SaveChanges writes.
    /// </summary>
    private bool        savedIsQwerty;
    private bool        isQwerty;

    private Core.Interface.ISaveModule      saveModule;
    private Core.Interface.IInputModule     inputModule;

    public void Awake()
    {
        saveModule = GameEngine.Module<Core.Interface.ISaveModule>();
        inputModule = GameEngine.Module<Core.Interface.IInputModule>();
        
        savedIsQwerty = saveModule.GameSave.SettingsSave.IsQwerty;
        isQwerty = savedIsQwerty;
        
        // Awake refreshes only the UI; it leaves the input module's layout as it is.
        UpdateUI(savedIsQwerty);
    }

    public void OnLeftArrowClick()
    {
        isQwerty = true; // left arrow is qwerty
        UpdateUI(isQwerty);
        inputModule.SwitchKeyboardQwertyAzerty(isQwerty);
    }
    
    public void OnRightArrowClick()
    {
        isQwerty = false; // right arrow is azerty
        UpdateUI(isQwerty);
        inputModule.SwitchKeyboardQwertyAzerty(isQwerty);
    }
    
    /// <summary>
    /// Only the arrow that leads to the other layout is shown: with QWERTY selected, only the right
    /// (AZERTY) arrow is active.
    /// </summary>
    private void UpdateUI(bool isQwertySelected)
    {
        if (isQwertySelected) // qwerty
        {
            leftArrow.SetActive(false);
            rightArrow.SetActive(true);

            qwerty.SetActive(true);
            azerty.SetActive(false);
            
            // Setting Term on an I2 Localize component switches the text to the layout-specific
            // localization key.
            cameraViewShortcut.Term = "OptionsScreen/Controls/Title03Qwerty_ID";
            cameraMoveShortcut.Term = "OptionsScreen/Controls/Title04Qwerty_ID";
        }
        else // azerty
        {
            leftArrow.SetActive(true);
            rightArrow.SetActive(false);
            
            qwerty.SetActive(false);
            azerty.SetActive(true);

            cameraViewShortcut.Term = "OptionsScreen/Controls/Title03Azerty_ID";
            cameraMoveShortcut.Term = "OptionsScreen/Controls/Title04Azerty_ID";
        }
    }

    public void SaveChanges()
    {
        saveModule.GameSave.SettingsSave.IsQwerty = isQwerty;
        saveModule.SaveGameSave();

        AnalyticsManager.SaveControlsSettings(isQwerty);
    }
    
    public void CancelChanges()
    {
        // Input, isQwerty and the visible UI go back to the saved layout.
        isQwerty = savedIsQwerty;
        UpdateUI(isQwerty);
        inputModule.SwitchKeyboardQwertyAzerty(savedIsQwerty);
    }
}

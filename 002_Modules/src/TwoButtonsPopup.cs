/*
 * Two-choice popup: Show takes a TwoButtonsPopupInfo and writes its localized description and
 * button labels, and a button click reports its index through the info's callback. Hiding does
 * nothing here.
 */
using Core.Interface;
using TMPro;
using UnityEngine;

public class TwoButtonsPopup : MonoBehaviour, IScreen
{
    [SerializeField]
    private TextMeshProUGUI description;
    [SerializeField]
    private TextMeshProUGUI firstChoice;
    [SerializeField]
    private TextMeshProUGUI secondChoice;

    private TwoButtonsPopupInfo popupInfo;
    //-------------------- IScreen --------------------
    public UnityEngine.GameObject GameObject
    {
        get { return gameObject; }
    }

    public Coroutine Hide()
    {
        return null;
    }

    public void HideImmediate()
    {

    }

    public Coroutine Show(params object[] param)
    {
        // Anything but a single info leaves the previous info and texts in place.
        if (param != null && param.Length == 1 && param[0] is TwoButtonsPopupInfo)
        {
            popupInfo = param[0] as TwoButtonsPopupInfo;
            SetText();
        }

        return null;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }
    
    //--------------------Supporting methods  --------------------

    private void SetText()
    {
        // The info holds localization keys, and I2 Localization resolves them to the shown text.
        description.text = I2.Loc.ScriptLocalization.Get(popupInfo.Description);
        firstChoice.text = I2.Loc.ScriptLocalization.Get(popupInfo.FirstChoice);
        secondChoice.text = I2.Loc.ScriptLocalization.Get(popupInfo.SecondChoice);
    }

    public void OnChoiceClick(int choiceIndex)
    {
        // Clicks before any valid Show are ignored.
        if (popupInfo != null)
        {
            popupInfo.Callback(choiceIndex);
        }
    }
}

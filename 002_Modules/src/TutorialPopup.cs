using Core.Enum;
using Core.Interface;
using Modules.Tutorial;
using TMPro;
using UnityEngine;

/// <summary>
/// Tutorial popup showing a localized text; confirming it calls the info's OnConfirm and hides
/// the popup.
/// </summary>
public class TutorialPopup : MonoBehaviour, IScreen
{
    [SerializeField]
    private TextMeshProUGUI text;

    private TutorialPopupInfo popupInfo;

    public GameObject GameObject => gameObject;

    public Coroutine Hide()
    {
        return null;
    }

    public void HideImmediate()
    {

    }

    public Coroutine Show(params object[] param)
    {
        if (param != null && param.Length == 1 && param[0] is TutorialPopupInfo)
        {
            popupInfo = param[0] as TutorialPopupInfo;
            text.text = I2.Loc.ScriptLocalization.Get(popupInfo.TextLocId);
        }

        return null;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }

    /// <summary>
    /// Clicks before any valid Show are ignored.
    /// </summary>
    public void OnConfirmClick()
    {
        if (popupInfo != null)
        {
            popupInfo.OnConfirm();
            GameEngine.Module<IScreenModule>().HideScreen(EScreen.TutorialPopup);
        }
    }
}

/*
 * Drives the adrenaline HUD panel: two fill bars, per-level bar sprites, a focus animation, and a
 * tooltip. UpdatePanel redraws all of these from the reserved amount and the AdrenalineInfo it is
 * given. Button clicks go to the session module's ActivateAdrenaline coroutine unless
 * ToggleUIBlock has set the block flag. Awake must run before a click, because it caches the
 * session module.
 */
using Core.Interface;
using I2.Loc;
using Modules.Adrenaline;
using Modules.Tutorial;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AdrenalinePanel : MonoBehaviour
{
    [SerializeField]
    private GameObject toolTip;
    [SerializeField]
    private TextMeshProUGUI toolTipTitle;
    [SerializeField]
    private TextMeshProUGUI toolTipDescription;

    [SerializeField]
    private Image activeFilledBar;
    [SerializeField]
    private Image filledBar;
    [SerializeField]
    private Image[] barBackgrounds;
    [SerializeField]
    private Sprite[] enabledBar;
    [SerializeField]
    private Sprite[] disabledBar;

    [SerializeField]
    private GameObject focusAnim;

    [SerializeField]
    private RectTransform activateButtonTransform;
    public RectTransform ButtonRectT
    {
        get
        {
            return activateButtonTransform;
        }
    }

    private IGameSessionModule sessionModule;

    private bool uiBlock;

    void Awake()
    {
        sessionModule = GameEngine.Module<IGameSessionModule>();
        toolTip.SetActive(false);
    }

    public void UpdatePanel(int reservedAdrenaline, AdrenalineSystem.AdrenalineInfo info)
    {
        // Both bars are fractions of maxAdrenaline. With reserved 2, adrenaline 3 and max 10, the
        // active bar fills to 0.2 and the other to 0.5, so the second bar shows stored plus
        // reserved.
        activeFilledBar.fillAmount = (float)reservedAdrenaline / (float)info.maxAdrenaline;
        filledBar.fillAmount = (float)(info.adrenaline + reservedAdrenaline) / (float)info.maxAdrenaline;

        for (int i = 0; i < barBackgrounds.Length; i++)
        {
            // Backgrounds up to and including adrenalineLevel get the enabled sprite, so level 1
            // lights indices 0 and 1. Both sprite arrays need at least as many entries as
            // barBackgrounds.
            barBackgrounds[i].sprite = i <= info.adrenalineLevel ? enabledBar[i] : disabledBar[i];
        }

        // The focus animation stays on while adrenalineDuration is above zero.
        ToggleFocusAnim(info.adrenalineDuration > 0);
    }

    public void OnActivateAdrenaline()
    {
        if (uiBlock)
            return;

        // The tutorial is told about the click before activation starts; both run as coroutines on
        // the engine runner.
        GameEngine.CoroutineRunner.Invoke(GameEngine.Module<ITutorialModule>().NotifyTutorialEvent(ETutorialEvent.ButtonClick));
        GameEngine.CoroutineRunner.Invoke(sessionModule.ActivateAdrenaline());
        toolTip.SetActive(false);
    }

    public void OnActivatePointerEnter()
    {
        toolTip.SetActive(true);
        AdrenalineSystem.AdrenalineInfo info = GameEngine.Module<IGameSessionModule>().GetAdrenalineInfo();

        toolTipTitle.text = LocalizationManager.GetTermTranslation("InGame/HUD/Tooltip/Adrenaline_Title_ID");
        // The {ADRENALINE_AVAILABLE_TURNS} placeholder in the translated text is swapped for the
        // current duration, read fresh from the module on each hover.
        toolTipDescription.text = LocalizationManager.GetTermTranslation("InGame/HUD/Tooltip/Adrenaline_Desc_ID").Replace("{ADRENALINE_AVAILABLE_TURNS}", info.adrenalineDuration.ToString());
    }

    public void OnActivatePointerExit()
    {
        toolTip.SetActive(false);
    }

    public void ToggleUIBlock(bool isBlocked)
    {
        uiBlock = isBlocked;
    }

    public void ToggleFocusAnim(bool isActive)
    {
        focusAnim.SetActive(isActive);
    }
}

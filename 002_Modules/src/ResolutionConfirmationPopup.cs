/*
 * Asks the player to keep a new resolution within a 15-second countdown. Show resets the timer and
 * activates the popup. While the popup is active, Update lowers the timer each frame, refreshes
 * the localized countdown text and reverts by itself once time runs out. Both buttons hide the
 * popup and raise their event if anyone subscribed.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;

public class ResolutionConfirmationPopup : MonoBehaviour
{
    public delegate void OnKeepResolutionChangeHandler();
    public delegate void OnRevertResolutionChangeHandler();

    public event OnRevertResolutionChangeHandler OnRevertResolutionChange;
    public event OnKeepResolutionChangeHandler OnKeepResolutionChange;

    [SerializeField]
    private GameObject popup;
    [SerializeField]
    private TextMeshProUGUI countdownText;
    private const float duration = 15f;
    private float timeLeft;

    public void Show()
    {
        // The text shows the full 15 seconds before the first Update runs.
        UpdateCountdownText(duration);
        timeLeft = duration;
        popup.SetActive(true);
    }

    public void Hide()
    {
        popup.SetActive(false);
    }

    private void Update()
    {
        if (popup.activeInHierarchy)
        {
            timeLeft -= Time.deltaTime;
            // Rounded for display, so a timeLeft of 14.6 shows 15.
            UpdateCountdownText(Mathf.Round(timeLeft));

            // Reverting hides the popup, which stops this countdown on later frames.
            if (timeLeft < 0.0f)
            {
                OnRevertButtonClick();
            }
        }
    }

    private void UpdateCountdownText(float time)
    {
        // The localized text's "[SECONDS]" placeholder is replaced with the whole-second value.
        countdownText.text = LocalizationManager.GetTermTranslation("OptionsScreen/Video/Resolution/Popup_CountDown_ID").Replace("[SECONDS]", ((int) time).ToString());
    }

    public void OnKeepButtonClick()
    {
        Hide();
        if (OnKeepResolutionChange != null) OnKeepResolutionChange();
    }

    public void OnRevertButtonClick()
    {
        Hide();
        if (OnRevertResolutionChange != null) OnRevertResolutionChange();
    }
}

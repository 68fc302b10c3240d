/*
 * Popup announcing an unlocked hero pack. Show fills the title, description and image from a
 * HeroPackUnlockInfo and plays the intro animation. The close button starts the out animation,
 * whose end event runs the info's OnDone.
 */
using Core.Interface;
using Modules.Character;
using Modules.Inventory;
using TMPro;
using UnityEngine;

public class HeroPackUnlockPopup : MonoBehaviour, IScreen
{
    [SerializeField] private IconItem packImage;
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private TextMeshProUGUI description;

    [SerializeField] private Animator animator;

    private HeroPackUnlockInfo popupInfo;

    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }

    public Coroutine Hide()
    {
        // Hiding does nothing here, and no coroutine is returned.
        return null;
    }

    public void HideImmediate()
    {
        Hide();
    }

    public Coroutine Show(params object[] param)
    {
        // Only a single HeroPackUnlockInfo argument is accepted; anything else leaves the popup
        // unchanged.
        if(param != null && param.Length == 1 && param[0] is HeroPackUnlockInfo)
        {
            popupInfo = param[0] as HeroPackUnlockInfo;
            updateText();
            packImage.UpdateIcon(popupInfo.HeroPack.PackImage);

            animator.Play("ANIM_HeroPackUnlock-INTRO");
        }

        return null;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }

    private void updateText()
    {
        title.text = I2.Loc.ScriptLocalization.Get(popupInfo.HeroPack.PackName);
        description.text = I2.Loc.ScriptLocalization.Get(popupInfo.HeroPack.PackDescription);
    }

    public void OnCloseClick()
    {
        animator.SetTrigger("out");
    }

    /// <summary>
    /// Called at the end of the out animation; popupInfo comes from the last accepted Show.
    /// </summary>
    public void OnAnimOutDone()
    {
        popupInfo.OnDone();
    }
}

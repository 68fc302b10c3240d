/*
 * Visual state of a single power slot. Show toggles the icon, hotkey label and optional trait
 * text, and Active tints the frame and icon. UpdateSpellIcon swaps the sprite through the IconItem
 * found in Awake with GetComponentInChildren, and ToggleFocusAnim switches the focus object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PowerSlot : MonoBehaviour
{
    #region Editor

    [SerializeField] private Image frame;
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI hotkeyTxt;
    [SerializeField] private TextMeshProUGUI traitTxt;

    [SerializeField] private GameObject focusAnim;
    IconItem slotIcon;
    #endregion

    #region Var
    #region Color

    private Color activeColor = new Color(1f, 1f, 1f, 1f);
    /// <summary>
    /// Inactive halves the RGB channels to grey while keeping full alpha, so dimmed slots stay
    /// opaque.
    /// </summary>
    private Color inactiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    #endregion

    #endregion

    #region CallbackMethod
    private void Awake()
    {
        slotIcon = GetComponentInChildren<IconItem>();
    }
    #endregion

    #region Setup
    public void Init(bool show, int hotkey)
    {
        Show(show);

        hotkeyTxt.text = hotkey.ToString();
    }

    public void UpdateSpellIcon(Core.DataTypes.IconId id)
    {
        slotIcon.UpdateIcon(id);
    }

    public void Show(bool show)
    {
        icon.gameObject.SetActive(show);
        hotkeyTxt.gameObject.SetActive(show);

        if(traitTxt != null)
            traitTxt.gameObject.SetActive(show);
    }
    #endregion
    #region Setter
    public void Active(bool isActive)
    {
        var color = isActive ? this.activeColor : this.inactiveColor;

        // The frame is optional; the icon is always tinted.
        if( frame != null )
            frame.color = color;

        icon.color = color;
    }

    #endregion

    #region visual

    public void ToggleFocusAnim(bool isActive)
    {
        focusAnim.SetActive(isActive);
    }
    #endregion
}

/*
 * A clickable UI slot that shows one spell, status or item with an icon, a hotkey number and a
 * tooltip. It runs a caller-supplied action when it is clicked or when its shortcut input fires.
 * One of the three Init overloads must run before the slot is used, because OnClick and Update
 * rely on the stored action and shortcut. Only the spell overload can leave the slot unavailable.
 * Dispose drops the action, releases the icon and destroys the slot's GameObject.
 */
using System;
using Core.DataTypes;
using Core.Interface;
using Modules.AttackSpell;
using Modules.Board;
using Modules.AlbeTiaStatus;
using Modules.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DynamicSlot : MonoBehaviour
{
	[SerializeField]
	private Image frame;

	[SerializeField]
	private IconItem icon;

	[SerializeField]
	private Image iconImage;

	[SerializeField]
	private TextMeshProUGUI hotkeyTxt;

	[SerializeField]
	private Button slotButton;

	[SerializeField]
	private ToolTipDisplayer toolTipDisplayer;

	[SerializeField]
	private GameObject focusAnim;

	/// <summary>
	/// Action invoked by OnClick and by the hotkey. Init sets it and Dispose clears it, so OnClick
	/// needs Init to have run first.
	/// </summary>
	private Action onClick;
	private Color activeColor = new Color(1.0f, 1.0f, 1.0f, 1f);
	private Color inactiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	private IInputModule inputModule;
	private InputActionId shortcut;
	private bool isAvailable;

	void Awake()
	{
		inputModule = GameEngine.Module<IInputModule>();
	}

	public void Init(IBaseAttackSpell spell, IEntity source, Action onClick, int powerIndex, InputActionId shortcut, bool forceAvailable, bool displaySlotFrame = true)
	{
		this.onClick = onClick;
		this.shortcut = shortcut;
		// powerIndex is zero-based but shown one-based: index 0 displays "1". A negative index
		// leaves the hotkey label empty.
		this.hotkeyTxt.text = (powerIndex >= 0 ? (powerIndex + 1).ToString() : string.Empty);
		this.icon.UpdateIcon(spell.Icon);
		this.frame.enabled = displaySlotFrame;
		// forceAvailable skips the cost check. When the cost can't be paid, the button is
		// disabled, the icon is greyed to half brightness, and Update ignores the shortcut.
		this.isAvailable = forceAvailable || spell.CanPayCost();
		this.slotButton.interactable = this.isAvailable;
		this.iconImage.color = isAvailable ? activeColor : inactiveColor;
		// The tooltip needs the concrete AttackSpell and BaseHero types, so spell and source must
		// be of those types or these casts throw InvalidCastException.
		this.toolTipDisplayer.InitWithSpell((AttackSpell)spell, (Modules.Character.BaseHero)source);
	}

	public void Init(StatusInfo status, IEntity source, Action onClick, int powerIndex, InputActionId shortcut, bool displaySlotFrame = true)
	{
		this.onClick = onClick;
		this.shortcut = shortcut;
		this.hotkeyTxt.text = (powerIndex >= 0 ? (powerIndex + 1).ToString() : string.Empty);
		this.icon.UpdateIcon(status.Data.Icon);
		this.frame.enabled = displaySlotFrame;
		this.isAvailable = true;
		this.slotButton.interactable = true;
		this.iconImage.color = activeColor;
		this.toolTipDisplayer.InitWithStatus(status);
	}

	public void Init(ItemData itemData, IEntity source, Action onClick, int powerIndex, InputActionId shortcut, bool displaySlotFrame = true)
	{
		this.onClick = onClick;
		this.shortcut = shortcut;
		this.hotkeyTxt.text = (powerIndex >= 0 ? (powerIndex + 1).ToString() : string.Empty);
		this.icon.UpdateIcon(itemData.IconId);
		this.frame.enabled = displaySlotFrame;
		this.isAvailable = true;
		this.slotButton.interactable = true;
		this.iconImage.color = activeColor;
		this.toolTipDisplayer.InitWithItemDetail(itemData, (Modules.Character.BaseHero)source);
	}

	public void SetTooltipDirection(EDirection direction)
	{
		this.toolTipDisplayer.DisplayDirection = direction;
	}

	public void OnClick()
	{
		this.onClick();
	}

	void Update()
	{
		// Polls the shortcut every frame while the slot is available. InputActionId.Invalid turns
		// the hotkey off for this slot.
		if (isAvailable && this.shortcut != InputActionId.Invalid && inputModule.IsInputUsed(this.shortcut, 0))
		{
			OnClick();
		}
	}

	public void ToggleFocusAnim(bool isActive)
	{
		focusAnim.SetActive(isActive);
	}

	public void Dispose()
	{
		this.onClick = null;
		this.icon.Dispose();
		Destroy(gameObject);
	}
}

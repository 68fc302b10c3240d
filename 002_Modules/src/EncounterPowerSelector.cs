/*
 * Builds a row of DynamicSlot instances from a prefab under mainParent. Each new slot gets the
 * next hotkey from a fixed list, and its position is used as its hotkey number. Slots are kept in
 * creation order, so index lookups and focus toggles address them in the order they were added.
 * Dispose destroys them all and resets the count, so numbering restarts at zero.
 */
using System;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.AttackSpell;
using Modules.Board;
using Modules.AlbeTiaInput;
using Modules.AlbeTiaStatus;
using Modules.Inventory;
using Modules.Quest;
using UnityEngine;
using UnityEngine.UI;

public class EncounterPowerSelector : MonoBehaviour
{
	[SerializeField]
	private GameObject model;

	[SerializeField]
	private RectTransform mainParent;

	private List<DynamicSlot> slots;
	/// <summary>
	/// Hotkeys by slot position: seven action inputs, then five item inputs. At most twelve slots
	/// can be added between Dispose calls; a thirteenth indexes past this list and throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	private List<InputActionId> hotKeySlot;

	public EncounterPowerSelector()
	{
		slots = new List<DynamicSlot>();
		hotKeySlot = new List<InputActionId>
		{
			InputRef.Action1,
			InputRef.Action2,
			InputRef.Action3,
			InputRef.Action4,
			InputRef.Action5,
			InputRef.Action6,
			InputRef.Action7,
			InputRef.Item1,
			InputRef.Item2,
			InputRef.Item3,
			InputRef.Item4,
			InputRef.Item5,
		};
	}

	public void AddDynamicSlot(IBaseAttackSpell spell, IEntity source, Action onClick, bool forceAvailable, bool displaySlotFrame = true)
	{
		DynamicSlot newSlot = GetNewSlot();
		// slots.Count is read before Add, so the first slot gets index 0, label "1" and Action1,
		// and the second gets index 1, label "2" and Action2.
		newSlot.Init(spell, source, onClick, slots.Count, hotKeySlot[slots.Count], forceAvailable, displaySlotFrame);
		this.slots.Add(newSlot);
	}

	public void AddDynamicSlot(StatusInfo status, IEntity source, Action onClick, bool displaySlotFrame = true)
	{
		DynamicSlot newSlot = GetNewSlot();
		newSlot.Init(status, source, onClick, slots.Count, hotKeySlot[slots.Count], displaySlotFrame);
		this.slots.Add(newSlot);
	}

	public void AddDynamicSlot(ItemData itemData, IEntity source, Action onClick, bool displaySlotFrame = true)
	{
		DynamicSlot newSlot = GetNewSlot();
		newSlot.Init(itemData, source, onClick, slots.Count, hotKeySlot[slots.Count], displaySlotFrame);
		this.slots.Add(newSlot);
	}

	private DynamicSlot GetNewSlot()
	{
		GameObject spellSlotGo = Instantiate(model);
		RectTransform spellSlotRT = spellSlotGo.GetComponent<RectTransform>();
		// SetParent keeps the world transform, so scale and anchored z are reset afterwards to
		// keep the slot flat and sized within the layout.
		spellSlotRT.SetParent(this.mainParent);
		spellSlotRT.localScale = Vector3.one;
		Vector3 pos = spellSlotRT.anchoredPosition3D;
		pos.z = 0f;
		spellSlotRT.anchoredPosition3D = pos;

		DynamicSlot newSlot = spellSlotGo.GetComponent<DynamicSlot>();
		newSlot.SetTooltipDirection(EDirection.Right);

		return newSlot;
	}

	public RectTransform GetSlotRectTransform(int index)
	{
		// Returns null for an out-of-range index instead of throwing.
		return (index >= 0 && index < slots.Count) ? slots[index].GetComponent<RectTransform>() : null;
	}

	public void TogglePowerSlotFocusAnim(bool isActive, int index)
	{
		if (index >= 0 && index < slots.Count)
		{
			slots[index].ToggleFocusAnim(isActive);
		}
	}

	public void Dispose()
	{
		foreach (DynamicSlot slot in this.slots)
		{
			slot.Dispose();
		}
		this.slots.Clear();
	}
}

/*
 * Drives the scene look of a quest object: it switches two groups of effect objects between an
 * inactive and an active state, sets a rim shader value, and exposes its collider so
 * InteractableQuestItem can match raycast hits to it and link back through LinkTo.
 */
using System.Collections.Generic;
using Core.Interface;
using UnityEngine;
using Modules.Quest;

public class InteractableItemVisual : MonoBehaviour
{
	[SerializeField] string itemName;
	[SerializeField] Collider visualCollider;
	[SerializeField] GameObject visual;

	[SerializeField] List<GameObject> inactiveStateVfx;
	[SerializeField] List<GameObject> activeStateVfx;

	InteractableQuestItem itemLink;

	/// <summary>
	/// Forces the inactive look before registering, so every visual starts inactive whatever state
	/// its effect objects were saved in.
	/// </summary>
	void Start()
	{
		Deactivate();
		InteractableQuestItem.Register(this);
	}

	void OnDestroy()
	{
		InteractableQuestItem.Unregister(this);
	}


	public void Activate()
	{
		UpdateVfxState(true);
	}

	public void Deactivate()
	{
		UpdateVfxState(false);
	}

	void UpdateVfxState(bool activeState)
	{
		foreach(GameObject inactiveEffect in inactiveStateVfx)
			inactiveEffect.SetActive(!activeState);

		foreach(GameObject inactiveEffect in activeStateVfx)
			inactiveEffect.SetActive(activeState);
	}

	public Collider GetCollider()
	{
		return visualCollider;
	}

	public void ActiveRim()
	{
		// Reads the renderer's current property block first so only _RIM changes; only the first
		// Renderer found under visual is affected.
		MaterialPropertyBlock properties = new MaterialPropertyBlock();
		Renderer renderer = visual.GetComponentInChildren<Renderer>();
		renderer.GetPropertyBlock(properties);
		properties.SetFloat("_RIM", 1);
		renderer.SetPropertyBlock(properties);
	}

	public void DeactivateRim()
	{
		MaterialPropertyBlock properties = new MaterialPropertyBlock();
		Renderer renderer = visual.GetComponentInChildren<Renderer>();
		renderer.GetPropertyBlock(properties);
		properties.SetFloat("_RIM", 0);
		renderer.SetPropertyBlock(properties);
	}

	public void LinkTo(InteractableQuestItem interactableQuestItem)
	{
		itemLink = interactableQuestItem;
	}

	public InteractableQuestItem GetLinkedInteractableQuestItem()
	{
		return itemLink;
	}
}

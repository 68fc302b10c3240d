/*
 * Drives the encounter panel. Init fills in the name, description and background. For encounters
 * that allow cancelling, it also collects the hero's spells that carry CancelEncounterEffect and
 * starts a coroutine that fills the power selector with an adrenaline slot plus one slot per such
 * spell. SetCallback must follow Init to show the end-of-turn button and arm the resolution
 * callback; until then every click handler returns early. Using adrenaline or a spell reports
 * false to the callback, and closing reports true. ResolveEncounter then clears the state so only
 * the first resolution takes effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.AttackSpell;
using Modules.Character;
using Modules.Effect;
using Modules.Encounter;
using Modules.Inventory;
using Modules.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EncounterPhasePanelSection : PhasePanelSection
{
	[Header("General info")]
	[SerializeField]
	private TextMeshProUGUI encounterName;

	[SerializeField]
	private TextMeshProUGUI encounterDescription;

	[SerializeField]
	private GameObject noDiscoveryObject; //gameobject displayed if no tile was discovered

	[SerializeField]
	private GameObject hardTileObject; //gameobject displayed if hard tile was discovered

	[SerializeField]
	private GameObject noSkillToInterruptObject;
	[SerializeField]
	private Button endOfTurnButton;
	[Header("Background")]
	[SerializeField]
	private Image encouterBackground;

	[SerializeField]
	private Image blocker;

	[SerializeField]
	private Color beneficColor;

	[SerializeField]
	private Color harmfulColor;

	[SerializeField]
	private Sprite beneficSprite;

	[SerializeField]
	private Sprite harmfulSprite;

	[Header("PowerSelector")]
	[SerializeField]
	private EncounterPowerSelector powerSelector;

	[Header("Spells")]
	[SerializeField]
	[IdFromDatabase(typeof(AttackSpellId))]
	private AttackSpellId adrenalinePower;

	/// <summary>
	/// Receives true from OnCloseClick and false when a power is used. It is null until SetCallback
	/// runs and null again after ResolveEncounter, which makes later clicks return early.
	/// </summary>
	private Action<bool> onEncounterResolved;
	private BaseHero hero;
	private Coroutine powerLoadRoutine;
	private List<UsableHeroAttackSpell> usableSpells = new List<UsableHeroAttackSpell>();
	private IInputModule inputModule;
	private bool encounterResolved = false;
	private IAttackSpellRequest adrenalineSpell;
	/// <summary>
	/// Set through ToggleUIBlock. While true, adrenaline and close clicks return early; OnSpellUsed
	/// does not check it.
	/// </summary>
	private bool uiBlock;

	public Button GetEndOfTurnButton()
	{
		return this.endOfTurnButton;
	}

	protected override void Awake()
	{
		this.inputModule = GameEngine.Module<IInputModule>();

		if (this.hardTileObject != null)
		{
			hardTileObject.SetActive(false);
		}
		if (this.noDiscoveryObject != null)
		{
			noDiscoveryObject.SetActive(false);
		}
		this.powerSelector.gameObject.SetActive(false);
		noSkillToInterruptObject.SetActive(false);
		base.Awake();
	}

	public void Init(IEncounter encounter, BaseHero hero)
	{
		// The tile indicators are updated only when both objects are assigned. If a tile was found
		// but isn't hard, both keep their current state, which Awake and Clear leave hidden.
		if (this.hardTileObject != null && this.noDiscoveryObject != null)
		{
			var gamePhaseModule = GameEngine.Module<IGamePhasesModule>();
			if (!gamePhaseModule.TileFoundInExplorationPhase)
			{
				noDiscoveryObject.SetActive(true);
				hardTileObject.SetActive(false);
			}
			else if (gamePhaseModule.LastCreatedTiles.Difficulty == Modules.Board.ETileDifficulty.Hard)
			{
				noDiscoveryObject.SetActive(false);
				hardTileObject.SetActive(true);
			}
		}

		// Cancellable encounters use the harmful colour and sprite; all others use the benefic
		// ones.
		this.blocker.color = (encounter.AllowCancel ? this.harmfulColor : this.beneficColor);
		this.encouterBackground.sprite = (encounter.AllowCancel ? this.harmfulSprite : this.beneficSprite);
		this.hero = hero;
		this.encounterResolved = false;
		this.SetEncounterInfos(encounter);
		this.powerSelector.gameObject.SetActive(false);
		noSkillToInterruptObject.SetActive(false);
		this.endOfTurnButton.gameObject.SetActive(false);

		// The counters are computed before the coroutine starts because SetupPowerSelector reads
		// usableSpells after its yield.
		if (encounter.AllowCancel)
		{
			this.ComputeHeroSpellCounters();
			this.powerLoadRoutine = StartCoroutine(SetupPowerSelector());
		}
	}

	public void SetCallback(Action<bool> onEncounterResolved)
	{
		this.endOfTurnButton.gameObject.SetActive(true);
		this.onEncounterResolved = onEncounterResolved;
	}

	/// <summary>
	/// Disposing the selector destroys every slot it created, so the next power setup starts with
	/// slot index 0 and hotkey 1 again.
	/// </summary>
	protected override void Clear()
	{
		base.Clear();
		if (this.noDiscoveryObject != null)
		{
			noDiscoveryObject.SetActive(false);
		}
		if (this.hardTileObject != null)
		{
			hardTileObject.SetActive(false);
		}
		encounterName.text = string.Empty;
		encounterDescription.text = string.Empty;
		endOfTurnButton.gameObject.SetActive(false);
		noSkillToInterruptObject.SetActive(false);
		powerSelector.gameObject.SetActive(false);
		powerSelector.Dispose();
	}

	private IEnumerator SetupPowerSelector()
	{
		this.adrenalineSpell = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest(adrenalinePower);
		// The request is yielded to the coroutine before attackSpell is read from it.
		yield return adrenalineSpell;

		// The selector appears if adrenaline is affordable or at least one cancel spell exists.
		// For example, with unaffordable adrenaline and two cancel spells, three slots are built
		// and the adrenaline slot is greyed out.
		bool canInterrupt = adrenalineSpell.attackSpell.CanPayCost() || usableSpells.Count > 0;
		if (canInterrupt)
		{
			// Adrenaline always takes slot 0 (hotkey label 1) with no frame. The cancel spells
			// follow from slot 1 in usableSpells order.
			this.powerSelector.AddDynamicSlot(adrenalineSpell.attackSpell, hero, OnAdrenalineUsed, false, false);
			for (int i = 0; i < this.usableSpells.Count; i++)
			{
				// Copies the loop index so each lambda captures its own value instead of the
				// shared loop variable.
				int i1 = i;
				this.powerSelector.AddDynamicSlot(usableSpells[i].AttackSpell, hero, () => { OnSpellUsed(i1); }, false, true);
			}
			this.powerSelector.gameObject.SetActive(true);
			this.powerLoadRoutine = null;
		}
		else
		{
			noSkillToInterruptObject.SetActive(true);
		}
	}

	private void SetEncounterInfos(IEncounter encounter)
	{
		this.encounterName.text = I2.Loc.ScriptLocalization.Get(encounter.EncounterName);
		this.encounterDescription.text = I2.Loc.ScriptLocalization.Get(encounter.EncounterEffect);
	}

	private void ComputeHeroSpellCounters()
	{
		this.usableSpells = hero.GetSpellWithEffect(typeof(CancelEncounterEffect), true);
	}

	void Update()
	{
		// Only while a callback is armed and the encounter is unresolved, the end-phase input
		// sends a submit event to the end-of-turn button as if it had been pressed.
		if (!this.encounterResolved && this.onEncounterResolved != null && this.inputModule.IsInputUsed(Modules.AlbeTiaInput.InputRef.EndPhase, 0))
		{
			// To simulate a button pressed
			var data = new PointerEventData(EventSystem.current);
			ExecuteEvents.Execute(endOfTurnButton.gameObject, data, ExecuteEvents.submitHandler);
		}
	}

	#region buttonClick

	private void OnAdrenalineUsed()
	{
		if (uiBlock || this.encounterResolved || onEncounterResolved == null)
		{
			return;
		}

		// The spell coroutine runs through the shared coroutine runner, with the hero as caster
		// and an empty target list.
		GameEngine.CoroutineRunner.Invoke(adrenalineSpell.attackSpell.UseAttackSpell(hero, new List<IEntity>(0), null));
		this.onEncounterResolved(false);
		this.ResolveEncounter();
		GameEngine.Module<IScreenModule>().ToolTipSystem.RemoveToolTip();
		// Lets the tutorial module react to this button press.
		GameEngine.CoroutineRunner.Invoke(GameEngine.Module<ITutorialModule>().NotifyTutorialEvent(ETutorialEvent.ButtonClick));
	}

	private void OnSpellUsed(int index)
	{
		if (this.encounterResolved || this.onEncounterResolved == null)
		{
			return;
		}

		// index is a position in usableSpells, which is the slot order minus the leading
		// adrenaline slot.
		GameEngine.CoroutineRunner.Invoke(usableSpells[index].UseAttackSpell(hero, new List<IEntity>(0), null));

		this.onEncounterResolved(false);
		this.ResolveEncounter();
		GameEngine.Module<IScreenModule>().ToolTipSystem.RemoveToolTip();
	}

	private void OnItemUsed(int index)
	{
		if (this.encounterResolved || this.onEncounterResolved == null)
		{
			return;
		}

		this.onEncounterResolved(false);
		this.ResolveEncounter();
	}

	public void OnCloseClick()
	{
		if (uiBlock || this.encounterResolved || this.onEncounterResolved == null)
		{
			return;
		}

		this.onEncounterResolved(true);
		this.ResolveEncounter();
	}

	/// <summary>
	/// The encounter is marked resolved first so that later clicks and the hotkey return early. A
	/// still-loading selector coroutine is stopped, and the hero, spell list and callback are
	/// dropped.
	/// </summary>
	private void ResolveEncounter()
	{
		this.encounterResolved = true;

		if (this.powerLoadRoutine != null)
		{
			this.StopCoroutine(this.powerLoadRoutine);
		}

		if (hero != null)
		{
			this.hero = null;
		}

		// Slot lambdas that still hold indices can't reach the cleared list, because
		// encounterResolved is checked before indexing.
		this.usableSpells.Clear();
		this.onEncounterResolved = null;
	}

	public void ToggleUIBlock(bool isBlocked)
	{
		this.uiBlock = isBlocked;
	}

	public void TogglePowerSlotFocusAnim(bool isActive, int index)
	{
		this.powerSelector.TogglePowerSlotFocusAnim(isActive, index);
	}

	public RectTransform GetSlotRectTransform(int index)
	{
		return this.powerSelector.GetSlotRectTransform(index);
	}
	#endregion
}

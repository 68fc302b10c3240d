/*
 * Drives the hero's power bar, one slot per spell, lit or dimmed by whether the spell can be used.
 * A click or one of seven hotkeys raises OnPowerSelected. Start resets the slots, waits a frame to
 * refit the layout, then listens for the static slot-update event, and SwitchHero sets the hero
 * and fills the slots. slots, powerSlots and toolTipDisplayers are parallel and indexed by spell
 * position. Hotkeys are polled only once the input module from Start and the progression module
 * from SwitchHero both exist.
 */
using Modules.Character;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.DataTypes;

public class PowerSelector : MonoBehaviour
{
    #region Editor

    [SerializeField] private ContentSizeFitter sizeFitter;
    [SerializeField] GameObject[] slots;
    [SerializeField] private List<PowerSlot> powerSlots;
    [SerializeField] private ToolTipDisplayer[] toolTipDisplayers;

    #endregion

    /// <summary>
    /// Starts with an empty handler so Invoke works with no subscribers.
    /// </summary>
    public event System.Action<AttackSpellId> OnPowerSelected = (a) => { };

    #region Var

    #region Datas

    private System.Collections.ObjectModel.ReadOnlyCollection<Modules.AttackSpell.UsableHeroAttackSpell> heroSpells;

    private BaseHero source = null;

    private Core.Interface.IProgressionModule progressionModule;


    /// <summary>
    /// Slot indexes 0 and 1, switched together by ActivateAtWillPower.
    /// </summary>
    private List<int> atWillPowerIndex = new List<int>() { 0, 1 };
    #endregion


    #region Hotkey

    private Core.Interface.IInputModule inputModule;
    private Core.Interface.IScreenModule screenModule;
    private bool uiBlock;

    /// <summary>
    /// Hotkey i maps to slot i, matching the label i + 1 set by PowerSlot.Init; e.g. Action3
    /// targets slot 2, labelled 3.
    /// </summary>
    private List<Core.DataTypes.InputActionId> hotKeySlot = new List<Core.DataTypes.InputActionId>
    {
        Modules.AlbeTiaInput.InputRef.Action1,
        Modules.AlbeTiaInput.InputRef.Action2,
        Modules.AlbeTiaInput.InputRef.Action3,
        Modules.AlbeTiaInput.InputRef.Action4,
        Modules.AlbeTiaInput.InputRef.Action5,
        Modules.AlbeTiaInput.InputRef.Action6,
        Modules.AlbeTiaInput.InputRef.Action7
    };

    #endregion

    #endregion

    #region CallbackMethod

    IEnumerator Start()
    {
        inputModule = GameEngine.Module<Core.Interface.IInputModule>();

        for (int i = 0; i < powerSlots.Count; i++)
        {
            powerSlots[i].Init(false, i + 1);
            powerSlots[i].Active(false);
        }

        yield return null;

        // Force the size fitter to recompute its horizontal fit.
        sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        sizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;

        Modules.AttackSpell.UsableHeroAttackSpell.OnUpdateDisplayedSlots += OnUpdateDisplayedSlots;
    }

    private void OnDestroy()
    {
        Modules.AttackSpell.UsableHeroAttackSpell.OnUpdateDisplayedSlots -= OnUpdateDisplayedSlots;
    }

    /// <summary>
    /// Refreshes only the lit or dimmed state of slots that have a spell; visibility, icons and
    /// tooltips stay as UpdateDisplayedSlots left them.
    /// </summary>
    private void OnUpdateDisplayedSlots()
    {
        heroSpells = source.Spells;

        for (int i = 0; i < slots.Length; i++)
        {
            if (i < heroSpells.Count)
            {
                PowerSlot slot = powerSlots[i];

                Modules.AttackSpell.UsableHeroAttackSpell power = heroSpells[i];

                slot.Active( IsPowerActive(power));
            }
        }

    }

    #endregion

    #region Setup

    public IEnumerator SwitchHero(Modules.Character.BaseHero hero)
    {
        progressionModule = GameEngine.Module<Core.Interface.IProgressionModule>();

        source = hero;
        #region Interface
        UpdateDisplayedSlots();
        yield break;
        #endregion
    }
    #endregion

    #region button interaction

    public void ActivateAtWillPower(bool activate)
    {
        foreach(int i in atWillPowerIndex)
        {
            ActivatePower(i, activate);
        }
    }

    public void ActivateAllPower()
    {
        if (source == null)
        {
            return;
        }
        for (int i = 0; i < slots.Length && i < source.Spells.Count; i++)
        {
            var power = source.Spells[i];
            ActivatePower(i, IsPowerActive(power));
        }
    }

    private bool IsPowerActive(Modules.AttackSpell.UsableHeroAttackSpell spell)
    {
        // A power is usable only when it is available, not passive and its cost can be paid;
        // OnSlotClick repeats the same test.
        return spell.Available && !spell.IsPassive && spell.AttackSpell.CanPayCost();
    }

    /// <summary>
    /// Out-of-range indexes are ignored. Otherwise the button's interactable state and the slot's
    /// tint follow activate, and the slot's icon and hotkey are shown.
    /// </summary>
    public void ActivatePower(int index, bool activate)
    {
        if (index < 0 || index >= slots.Length)
        {
            return;
        }

        slots[index].GetComponent<Button>().interactable = activate;
        powerSlots[index].Show(true);
        powerSlots[index].Active(activate);
    }

    /// <summary>
    /// Slots past the spell count are hidden; e.g. three spells with five slots leaves slots 3 and
    /// 4 inactive. Each shown slot gets its hotkey number, tint, icon and tooltip.
    /// </summary>
    private void UpdateDisplayedSlots()
    {
        heroSpells = source.Spells;

        for (int i = 0; i < slots.Length; i++)
        {
            bool activeSlot = i < heroSpells.Count;
            slots[i].SetActive(activeSlot);


            if (activeSlot)
            {
                PowerSlot slot = powerSlots[i];

                Modules.AttackSpell.UsableHeroAttackSpell power = heroSpells[i];

                slot.Init(true, i + 1);
                slot.Active( IsPowerActive(power));
                slot.UpdateSpellIcon(power.Icon);


                toolTipDisplayers[i].InitWithSpell(heroSpells[i].AttackSpell, source);

            }


        }

    }

    /// <summary>
    /// Ignored while the UI is blocked. A valid, usable slot raises OnPowerSelected with the spell
    /// id and then notifies the tutorial of a button click.
    /// </summary>
    public void OnSlotClick(int index)
    {
        if (uiBlock)
        {
            return;
        }

        if (index < slots.Length && index >= 0 &&
            index < source.Spells.Count && source.Spells[index] != null &&
            source.Spells[index].Available && !source.Spells[index].IsPassive &&
            source.Spells[index].AttackSpell.CanPayCost())
        {
            OnPowerSelected.Invoke(source.Spells[index].Id);

            GameEngine.CoroutineRunner.Invoke(
                GameEngine.Module<Core.Interface.ITutorialModule>().NotifyTutorialEvent(
                Modules.Tutorial.ETutorialEvent.ButtonClick ));
        }
    }

    #endregion

    #region Hotkey

    public void Update()
    {
        if (inputModule != null && progressionModule != null)
        {
            for(int i = 0; i < hotKeySlot.Count; i++)
            {
                Modules.AlbeTiaInput.InputInfo inputInfo = inputModule.GetInputInfo(hotKeySlot[i]);
                if(inputInfo != null && inputInfo.Type == Core.Enum.EInputType.KeyDown)
                {
                    SelectSlot(i);
                    OnSlotClick(i);
                    // Only one hotkey is handled per frame and the lowest index wins; e.g. Action1
                    // and Action4 pressed together select slot 0.
                    break;
                }
            }
        }
    }

    private void SelectSlot(int index)
    {
        if (index >= slots.Length || index < 0)
        {
            return;
        }
        else
        {
            // Gives the slot's button UI selection before the click is processed.
            slots[index].GetComponent<Button>().Select();
        }
    }

    #endregion

    #region Getter

    public RectTransform GetSlotRectTransform(int index)
    {
        // Returns null for an index outside slots.
        return index >= 0 && index < slots.Length ? slots[index].GetComponent<RectTransform>() : null;
    }
    #endregion

    #region Setter

    public void ToggleUIBlock(bool isBlocked)
    {
        uiBlock = isBlocked;
    }

    #endregion

    #region visual

    public void TogglePowerSlotFocusAnim(bool isActive, int index)
    {
        powerSlots[index].ToggleFocusAnim(isActive);
    }

    #endregion

}

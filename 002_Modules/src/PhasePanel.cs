/*
 * Top-level phase panel that switches between the hero, exploration, encounter and villain
 * sections and lights the icon of the active phase. SetPhase hides the previous section and
 * toggles every phase icon and its token animation. It then picks and shows the new section and
 * shows the encounter pulse only in the encounter phase. The other public methods forward to a
 * fixed section; loot selection is accepted only while the hero phase is current.
 */
using Core;
using Core.Interface;
using Modules.GamePhases;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PhasePanel : MonoBehaviour
{
    [Serializable]
    public class PhaseIconLink
    {
        #region Editor

        [SerializeField] private EPhase phase;
        [SerializeField] private PhaseIcon icon;
        [SerializeField] private Animator tokenAnimator;

        public PhaseIcon Icon { get => icon; }
        public EPhase Phase { get => phase; }

        #endregion

        /// <summary>
        /// Resetting the opposite trigger first drops a request the animator has not consumed yet,
        /// so a quick In then Out ends on Out only.
        /// </summary>
        public void ToggleTokenActivation(bool active)
        {
            if(!active)
            {
                tokenAnimator.ResetTrigger("In");
                tokenAnimator.SetTrigger("Out");
            }
            else
            {
                tokenAnimator.ResetTrigger("Out");
                tokenAnimator.SetTrigger("In");
            }
        }
    }

    #region Editor

    [SerializeField] private List<PhaseIconLink> phaseIcons;

    [SerializeField] private HeroPhasePanelSection heroPhasePanel;
    [SerializeField] private ExplorationPhasePanelSection explorationPhasePanel;
    [SerializeField] private EncounterPhasePanelSection encounterPhasePanel;
    [SerializeField] private VillainPhasePanelSection villainPhasePanel;

    [SerializeField] private GameObject encounterPulseIcon;
    #endregion

    #region Var

    private EPhase currentPhase;
    public EPhase CurrentPhase { get => currentPhase; }

    private PhasePanelSection currentPanelSection;

    #endregion

    #region Properties

    public Button HeroPhaseEndOfTurnButton
    {
        get
        {
            return heroPhasePanel.GetEndOfTurnButton();
        }
    }

    public Button EncounterPhaseEndOfTurnButton
    {
        get
        {
            return encounterPhasePanel.GetEndOfTurnButton();
        }
    }

    #endregion

    #region Callback methods

    public RectTransform GetEncounterInteruptSlot(int index)
    {
        return encounterPhasePanel.GetSlotRectTransform(index);
    }

    public void Awake()
    {
        // The panel stays hidden until the first SetPhase, while every section is set active so
        // that their In and Out triggers decide what is seen.
        this.gameObject.SetActive(false);

        heroPhasePanel.gameObject.SetActive(true);
        explorationPhasePanel.gameObject.SetActive(true);
        encounterPhasePanel.gameObject.SetActive(true);
        villainPhasePanel.gameObject.SetActive(true);

        encounterPulseIcon.SetActive(false);
    }

    /// <summary>
    /// Replays the current section's intro each time the panel is re-enabled; before any SetPhase
    /// there is no section, so nothing is shown.
    /// </summary>
    public void OnEnable()
    {
        if(currentPanelSection != null)
            currentPanelSection.Show();
    }

    #endregion

    public void SetPhase(EPhase phase)
    {
        //Show panel
        this.gameObject.SetActive(true);

        // Hide only sets the Out trigger; the old section's content is cleared later, when its
        // outro raises OutroEnd.
        if (currentPanelSection != null)
            currentPanelSection.Hide();

        currentPhase = phase;

        // Activate only the icon of the current phase
        foreach (var icon in phaseIcons)
        {
            icon.Icon.ToggleActivation(icon.Phase == currentPhase);
            icon.ToggleTokenActivation(icon.Phase == currentPhase);
        }

        //Some phases show more stuff than others

        encounterPulseIcon.SetActive(false);
        // A phase outside these four leaves currentPanelSection at its previous value, which is
        // shown again below. Exploration re-inits its section before showing it.
        switch (currentPhase)
        {
            case EPhase.Hero_Phase:
                currentPanelSection = heroPhasePanel;
                break;

            case EPhase.Exploration_Phase:
                explorationPhasePanel.Init();
                currentPanelSection = explorationPhasePanel;
                break;

            case EPhase.Encounter_Phase:
                currentPanelSection = encounterPhasePanel;
                encounterPulseIcon.SetActive(true);
                break;

            case EPhase.Villain_Phase:
                currentPanelSection = villainPhasePanel;
                break;
        }

        currentPanelSection.Show();
    }

    public void ShowLootSelection(SelectItemPopupInfo info)
    {
        // Loot requests outside the hero phase are dropped, while HideLootSelection below works in
        // any phase.
        if (currentPhase != EPhase.Hero_Phase) return;

        heroPhasePanel.ShowLootSelection(info);
    }

    public void HideLootSelection()
    {
        heroPhasePanel.HideLootSelection();
    }

    public bool IsLootSelectionShowing()
    {
        return heroPhasePanel.IsLootSelectionShowing;
    }

    public void InitEncounter(Modules.Encounter.IEncounter encounter, Modules.Character.BaseHero hero)
    {
        encounterPhasePanel.Init(encounter, hero);
    }

    public void SetEncounterCallback(Action<bool> onEncounterResolved)
    {
        encounterPhasePanel.SetCallback(onEncounterResolved);
    }

    public void RegisterHeroPhaseToActionsDisplay(HeroPhase heroPhase)
    {
        heroPhasePanel.RegisterHeroPhaseToActionsDisplay(heroPhase);
    }

    public void UnregisterHeroPhaseToActionsDisplay(HeroPhase heroPhase)
    {
        heroPhasePanel.UnregisterHeroPhaseToActionsDisplay(heroPhase);
    }

    public void RegisterExplorationPhaseTileCreated(ExplorationPhase explorationPhase)
    {
        explorationPhasePanel.RegisterExplorationPhaseTileCreated(explorationPhase);
    }

    public void UnregisterExplorationPhaseTileCreated(ExplorationPhase explorationPhase)
    {
        explorationPhasePanel.UnregisterExplorationPhaseTileCreated(explorationPhase);
    }

    public void ToggleUIBlock(bool isBlocked)
    {
        encounterPhasePanel.ToggleUIBlock(isBlocked);
    }

    public void ToggleEncounterSlotFocusAnim(bool isActive, int index)
    {
        encounterPhasePanel.TogglePowerSlotFocusAnim(isActive, index);
    }
}

/*
 * Controls one hero's card on the selection screen. Init reads the hero config, stores two
 * callbacks and applies the selection stored in progression. Select and unselect clicks write the
 * choice to progression and the team display, refresh the card and then notify the screen. The
 * screen then calls OnOtherHeroSelected on the other cards so unselected ones can grey out when
 * the team is full. The customize click disables this card's customize buttons and hands the hero
 * to the screen, which calls OnOtherHeroCustomize on every other card to restore theirs.
 */
using Core.DataTypes;
using Core.Interface;
using Modules.Entity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeroCustomizeSelector : MonoBehaviour
{
    [SerializeField]
    private Button heroCustomizeButton;

    [SerializeField]
    private Button heroGearCustomizeButton;

    [SerializeField]
    private Image supportImage;

    [SerializeField]
    private TextMeshProUGUI heroName;

    [SerializeField]
    private TextMeshProUGUI heroClass;

    [SerializeField]
    private Button heroSelectedButton;

    [SerializeField]
    private Button heroNotSelectedButton;

    [SerializeField]
    private HeroIcon heroIcon;

    [SerializeField]
    private TeamDisplayer teamDisplayer;

    [SerializeField]
    private Sprite heroContainerSelected;
    [SerializeField]
    private Sprite heroContainerNotSelected;
    [SerializeField]
    private Sprite heroContainerCustomizable;

    private IProgressionModule progressionModule;

    private System.Action<EntityId> onHeroCustomize;

    private System.Action<EntityId> onHeroSelection;

    private EntityId hero;

    /// <summary>
    /// True while this card's hero is the one being customized; SetState then shows the
    /// customizable background whatever the selection state.
    /// </summary>
    private bool isBeingCustomize;

    /// <summary>
    /// Stays Undefined only until Init runs, since Init always either selects or unselects.
    /// </summary>
    private EHeroSelectionState currentState = EHeroSelectionState.Undefined;

    public enum EHeroSelectionState
    {
        Selected = 1,
        Unselected,
        UnselectedTeamFull,
        Undefined
    }

    public EntityId Hero
    {
        get
        {
            return hero;
        }
    }

    public void Init(HeroConfigEntry heroData, System.Action<EntityId> onHeroCustomize, System.Action<EntityId> onHeroSelection)
    {
        progressionModule = GameEngine.Module<IProgressionModule>();

        hero = heroData.HeroId;
        this.onHeroCustomize = onHeroCustomize;
        this.onHeroSelection = onHeroSelection;
        heroIcon.UpdateIcon(heroData.Hero);
        heroName.text = I2.Loc.ScriptLocalization.Get(heroData.HeroName);
        heroClass.text = I2.Loc.ScriptLocalization.Get(heroData.HeroClass);

        if (progressionModule.HeroesProgression.GetHeroProgression(Hero).IsSelected)
        {
            SelectHero();
        }
        else
        {
            UnselectHero();
        }
    }

    /// <summary>
    /// Example: Unselected shows the not-selected button enabled, while UnselectedTeamFull shows
    /// the same button disabled so no more heroes can be added. Undefined matches no case and
    /// changes nothing.
    /// </summary>
    private void SetState(EHeroSelectionState state)
    {
        currentState = state;

        switch (currentState)
        {
            case EHeroSelectionState.Selected:
                supportImage.sprite = isBeingCustomize ? heroContainerCustomizable: heroContainerSelected;
                heroSelectedButton.gameObject.SetActive(true);
                heroNotSelectedButton.gameObject.SetActive(false);
                heroNotSelectedButton.interactable = true;
                break;
            case EHeroSelectionState.Unselected:
                supportImage.sprite = isBeingCustomize ? heroContainerCustomizable : heroContainerNotSelected;
                heroSelectedButton.gameObject.SetActive(false);
                heroNotSelectedButton.gameObject.SetActive(true);
                heroNotSelectedButton.interactable = true;
                break;
            case EHeroSelectionState.UnselectedTeamFull:
                supportImage.sprite = isBeingCustomize ? heroContainerCustomizable : heroContainerNotSelected;
                heroSelectedButton.gameObject.SetActive(false);
                heroNotSelectedButton.gameObject.SetActive(true);
                heroNotSelectedButton.interactable = false;
                break;
        }
    }

    public void OnCustomizeHeroClick()
    {
        AnalyticsManager.HeroCustomize(HeroUtil.GetHero(Hero));
        isBeingCustomize = true;
        heroCustomizeButton.interactable = false;
        heroGearCustomizeButton.interactable = false;
        // Set directly because SetState isn't called here; later SetState calls keep this sprite
        // while isBeingCustomize is true.
        supportImage.sprite = heroContainerCustomizable;
        onHeroCustomize(Hero);
    }

    public void OnHeroSelectClick()
    {
        // Progression is written before the callback, so the screen reads the new selection count.
        SelectHero();
        onHeroSelection(Hero);
    }

    public void OnHeroUnselectClick()
    {
        UnselectHero();
        onHeroSelection(Hero);
    }

    public void OnOtherHeroCustomize()
    {
        isBeingCustomize = false;
        heroGearCustomizeButton.interactable = true;
        heroCustomizeButton.interactable = true;
        // Reapplies the current state to swap the customizable background back to the selected or
        // not-selected one.
        SetState(currentState);
    }

    public void OnOtherHeroSelected()
    {
        // Selected cards are left as they are; the others rerun UnselectHero only to recompute
        // whether the team is now full.
        if (currentState != EHeroSelectionState.Selected)
        {
            UnselectHero();
        }        
    }

    private void SelectHero()
    {
        progressionModule.HeroesProgression.GetHeroProgression(Hero).ToggleHeroSelection(true, false);
        teamDisplayer.ToggleHero(Hero, true);
        SetState(EHeroSelectionState.Selected);
    }

    private void UnselectHero()
    {
        progressionModule.HeroesProgression.GetHeroProgression(Hero).ToggleHeroSelection(false, false);
        teamDisplayer.ToggleHero(Hero, false);

        // CanSelectHero is read after this hero leaves the team, so unselecting from a full team
        // re-enables the button.
        var state = progressionModule.HeroesProgression.CanSelectHero() ? EHeroSelectionState.Unselected : EHeroSelectionState.UnselectedTeamFull;
        SetState(state);
    }
}

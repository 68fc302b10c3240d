/*
 * Drives the hero selection screen. Show sets up one selector per configured hero, opens one hero
 * for customization, and enables Start only while progression holds at least one selected hero.
 * Opening a hero for customization cancels any load in progress and resets the other selectors. It
 * then starts a coroutine that requests the hero entity, refreshes stats, waits for the power
 * selector and finally hands the hero to the 3D displayer. Hide, which OnDestroy also runs, stops
 * the load, disposes the loaded entity, saves progression and disposes the team display.
 */
using Core;
using Core.Component.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.Entity;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectionScreen : AnimateScreenBehaviour, IScreen
{
    [SerializeField]
    private HeroDisplayer heroDisplayer;

    [SerializeField]
    private HeroPowerSelector heroPowerSelector;

    [SerializeField]
    private Button startButton;

    [SerializeField]
    private TextMeshProUGUI questName;

    /// <summary>
    /// Parallel to heroIds: selector i shows the hero config for heroIds[i], so heroIds needs at
    /// least as many entries.
    /// </summary>
    [SerializeField]
    private HeroCustomizeSelector[] heroSelectors;

    [SerializeField]
    private EHero[] heroIds;

    [SerializeField]
    private HeroStatDisplayer[] statsDisplayer;

    [SerializeField]
    private TeamDisplayer teamDisplayer;

    private IProgressionModule progressionModule;

    /// <summary>
    /// The request for the hero currently loaded; its entity is disposed before a new request
    /// replaces it and when the screen hides.
    /// </summary>
    private IEntityRequest heroRequest;

    /// <summary>
    /// Non-null only while LoadNewHero runs; the routine clears it when it finishes.
    /// </summary>
    private Coroutine heroLoadingRoutine;

    private BaseHero currentHero;

    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }

    /// <summary>
    /// Teardown shared by hiding and destruction; there is no hide animation, so it returns null
    /// for the caller to yield on.
    /// </summary>
    public Coroutine Hide()
    {
        if (heroLoadingRoutine != null)
        {
            StopCoroutine(heroLoadingRoutine);
        }

        if (heroRequest != null)
        {
            if (heroRequest.entity != null)
            {
                heroRequest.entity.Dispose();
            }

            heroRequest = null;
        }

        if (progressionModule != null)
        {
            progressionModule.SaveProgression();
        }

        teamDisplayer.Dispose();

        return null;
    }

    public void HideImmediate()
    {
    }

    public Coroutine Show(params object[] param)
    {
        AnimateIn();
        progressionModule = GameEngine.Module<IProgressionModule>();
        InitHeroSelectors();
        // The selectors' Init calls above already wrote each hero's selection state, so the count
        // read here reflects them.
        startButton.interactable = progressionModule.HeroesProgression.GetSelectedHero().Count > 0;
        questName.text = I2.Loc.ScriptLocalization.Get(GameEngine.Module<IGameSessionModule>().CurrentQuestData.TitleLocId);
        return null;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }

    private void InitHeroSelectors()
    {
        var entityModule = GameEngine.Module<IEntityModule>();

        //Init heroes info
        for (int i = 0; i < heroSelectors.Length; i++)
        {
            var heroConfig = entityModule.GetHeroConfig(heroIds[i]);
            heroSelectors[i].Init(heroConfig, OnCustomizeHeroClick, OnSelectHeroClick);
        }

        var selectedHeroes = progressionModule.HeroesProgression.GetSelectedHero();
        int heroToSelect = 0;

        if (selectedHeroes.Count > 0)
        {
            // The int overload of Random.Range excludes the maximum: with two selected heroes it
            // returns 0 or 1.
            int selectedHeroIndex = Random.Range(0, selectedHeroes.Count);

            heroToSelect = heroIds.ToList().FindIndex(x => x == selectedHeroes[selectedHeroIndex]); ;
        }

        // Simulating the customize click marks that selector and, through OnCustomizeHeroClick,
        // starts loading its hero.
        heroSelectors[heroToSelect].OnCustomizeHeroClick();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        Hide();
    }

    /// <summary>
    /// Callback given to every selector; the clicked selector has already applied its own customize
    /// look, so only the others are reset.
    /// </summary>
    private void OnCustomizeHeroClick(EntityId id)
    {
        if (heroLoadingRoutine != null)
        {
            StopCoroutine(heroLoadingRoutine);
        }

        foreach (var heroSelector in heroSelectors)
        {
            if (heroSelector.Hero != id)
            {
                heroSelector.OnOtherHeroCustomize();
            }
        }

        // Cleared before the load so the previous hero's powers don't stay visible while the new
        // one loads.
        heroPowerSelector.ClearList();
        heroLoadingRoutine = StartCoroutine(LoadNewHero(id));
    }

    private IEnumerator LoadNewHero(EntityId heroId)
    {
        // Stopping a load midway can leave the previous entity alive, so it is disposed here
        // before the request is replaced.
        if (heroRequest != null && heroRequest.entity != null)
        {
            heroRequest.entity.Dispose();
        }

        heroRequest = GameEngine.Module<IEntityModule>().GetEntityRequest(heroId);

        // Waits for the request to finish before its entity is read.
        yield return heroRequest;

        currentHero = (BaseHero)heroRequest.entity;

        UpdateHeroStats();

        // The displayer only gets the hero after the power selector has finished switching.
        yield return heroPowerSelector.SwitchHero(currentHero);

        heroDisplayer.DisplayHero(currentHero);
        heroLoadingRoutine = null;
    }

    private void UpdateHeroStats()
    {
        foreach (var statUi in statsDisplayer)
        {
            statUi.UpdateHeroStat(currentHero);
        }
    }

    private void OnSelectHeroClick(EntityId id)
    {
        foreach (var heroSelector in heroSelectors)
        {
            if (heroSelector.Hero != id)
            {
                heroSelector.OnOtherHeroSelected();
            }
        }

        // The selector updates progression before invoking this callback, so the count includes
        // the click just made.
        startButton.interactable = progressionModule.HeroesProgression.GetSelectedHero().Count > 0;
    }

    public void OnStartClick()
    {
        // The quest is entered only once the out animation finishes.
        AnimateOut(() =>
        {
            GameEngine.Module<IGameSessionModule>().EnterQuest();
        });
    }

    public void OnBackClick()
    {
        AnimateOut(() =>
        {
            GameEngine.Module<IGameSessionModule>().EnterMap();
        });
    }
}

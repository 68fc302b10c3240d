/*
 * Opens a panel for one hero and loads that hero asynchronously. OnCustomizeHeroClick shows the
 * panel and an input blocker, stops any load in progress and starts LoadNewHero. LoadNewHero
 * releases the previous hero entity, waits for the new one, then fills the name, class, info panel
 * and display. Closing happens either at once or through the out animation, and ends in
 * OnCloseAnimDone, which disposes everything and deactivates the panel.
 */
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Entity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapHeroPanel : MonoBehaviour
{
    [System.Serializable]
    public class HeroClassConfig
    {
        public EHero hero;
        public Sprite classSprite;
    }

    [SerializeField]
    private Image heroClassImage;

    [SerializeField]
    private HeroDisplayer heroDisplayer;
    [SerializeField]
    private MapHeroInfoPanel heroInfos;

    [SerializeField]
    private TextMeshProUGUI heroName;
    [SerializeField]
    private TextMeshProUGUI heroClass;

    [SerializeField]
    private List<HeroClassConfig> heroClasses = new List<HeroClassConfig>();

    private IEntityRequest heroRequest;

    private Modules.Character.BaseHero currentHero;

    private Coroutine heroLoadingRoutine;

    //USED TO BLOCK BACKGROUND INPUT
    [SerializeField]
    private GameObject heroPanelBlocker;

    private bool isOpened;

    public bool IsPanelOpened
    {
        get { return isOpened; }
    }

    /// <summary>
    /// Returns EntityId.Invalid when no hero has been loaded or after Dispose has cleared the
    /// current hero.
    /// </summary>
    public EntityId CurrentHeroId
    {
        get
        {
            if (currentHero != null)
            {
                return currentHero.Id;
            }

            return EntityId.Invalid;
        }
    }

    public void OnCustomizeHeroClick(EntityId heroId)
    {
        // Clicking the hero already shown does nothing, so there is no reload and no animation.
        if (currentHero != null && currentHero.Id == heroId)
        {
            return;
        }

        heroPanelBlocker.SetActive(true);

        if (heroLoadingRoutine != null)
        {
            StopCoroutine(heroLoadingRoutine);
        }

        bool wasActive = gameObject.activeInHierarchy;
        gameObject.SetActive(true);
        isOpened = true;

        // Fade in
        if (!wasActive)
        {
            gameObject.GetComponent<Animator>().SetTrigger("in");
        }

        heroLoadingRoutine = StartCoroutine(LoadNewHero(heroId));
    }

    IEnumerator LoadNewHero(EntityId heroId)
    {
        // Dispose current hero if exists
        if (heroRequest != null)
        {
            // Releases the previous hero entity before the next one is requested.
            heroRequest.entity.Dispose();
        }

        heroRequest = GameEngine.Module<IEntityModule>().GetEntityRequest(heroId);
        yield return heroRequest;

        currentHero = (Modules.Character.BaseHero)heroRequest.entity;

        // The class sprite is matched against the EHero that HeroUtil.GetHero derives from the
        // entity id.
        var heroClass = heroClasses.FirstOrDefault(x => x.hero == HeroUtil.GetHero(heroId));
        heroClassImage.sprite = heroClass.classSprite;
        UpdateHeroLore();
        // Show
        yield return heroInfos.SwitchHero(currentHero);
        heroDisplayer.DisplayHero(currentHero);
        heroInfos.UpdateInfos(currentHero);

        heroLoadingRoutine = null;
    }

    private void UpdateHeroLore()
    {
        HeroConfigEntry data = GameEngine.Module<IEntityModule>().GetHeroConfig(currentHero.Id);
        heroName.text = I2.Loc.ScriptLocalization.Get(data.HeroName);
        heroClass.text = I2.Loc.ScriptLocalization.Get(data.HeroClass);
    }

    public void ToggleHeroDisplayer(bool active)
    {
        heroDisplayer.ToggleVisual(active);
    }

    public void CloseClick(bool isInstant)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        heroPanelBlocker.SetActive(false);

        // An instant close skips the out animation. Otherwise the panel stays active and isOpened
        // stays true until OnCloseAnimDone is called.
        if (isInstant)
        {
            OnCloseAnimDone();
            return;
        }

        gameObject.GetComponent<Animator>().SetTrigger("out");
    }

    public void OnCloseAnimDone()
    {
        Dispose();
        gameObject.SetActive(false);
        isOpened = false;
    }

    void OnDestroy()
    {
        Dispose();
    }

    public void Dispose()
    {
        // Clears the current hero first so that CurrentHeroId reports Invalid. It then releases
        // the info panel, the display, any load in progress and the hero entity.
        currentHero = null;
        heroInfos.Dispose();
        heroDisplayer.Dispose();

        if (heroLoadingRoutine != null)
        {
            StopCoroutine(heroLoadingRoutine);
        }

        if (heroRequest != null)
        {
            heroRequest.entity.Dispose();
        }

        heroRequest = null;
    }
}

/*
 * Fills one hero's card on the result screen: localized name and class, monsters killed, that
 * hero's share of all selected heroes' kills, tiles explored, and the hero icon. Init must run
 * first because it caches the progression module that the counter helpers read. Dispose releases
 * the icon.
 */
using System.Linq;
using Core.DataTypes;
using Core.Interface;
using I2.Loc;
using Modules.Progression;
using TMPro;
using UnityEngine;

public class HeroSummary : MonoBehaviour {
    [SerializeField]
    private HeroIcon heroIcon;

    [SerializeField]
    private TextMeshProUGUI heroName;

    [SerializeField]
    private TextMeshProUGUI heroClass;

    [SerializeField]
    private TextMeshProUGUI vilainKilled;

    [SerializeField]
    private TextMeshProUGUI vilainKilledPercentage;

    [SerializeField]
    private TextMeshProUGUI exploredTiles;

    private IProgressionModule progression;

    public void Init(EntityId heroId) {
        progression = GameEngine.Module<IProgressionModule>();

        InitHeroInfo(heroId);
        InitDefeatedMonsters(heroId);
        InitExploredTiles(heroId);

        heroIcon.UpdateIcon(HeroUtil.GetHero(heroId));
    }

    private void InitHeroInfo(EntityId heroId) {
        var entityModule = GameEngine.Module<IEntityModule>();
        var heroDungeonInfo = entityModule.GetHeroConfig(heroId);

        this.heroName.text = ScriptLocalization.Get(heroDungeonInfo.HeroName);
        this.heroClass.text = ScriptLocalization.Get(heroDungeonInfo.HeroClass);
    }

    private void InitDefeatedMonsters(EntityId heroId) {
        var counter = progression.CurrentQuestProgression.GetCounterValue(CurrentQuestProgression.ECounterType.EMonsterKilled, heroId);
        var allHeroCounter = GetCounterForAllHeroes(CurrentQuestProgression.ECounterType.EMonsterKilled);

        vilainKilled.text = counter.ToString();
        var pctTemplate = ScriptLocalization.Get("ResultScreen/Percentage_ID");
        // The share is floored, so 2 kills out of 3 in total gives 66.67 and shows 66. When no
        // selected hero has any kills, the template gets 0 and nothing is divided by zero.
        vilainKilledPercentage.text = allHeroCounter > 0 ? string.Format(pctTemplate, Mathf.FloorToInt(counter / (float)allHeroCounter * 100)) : string.Format(pctTemplate, 0);
    }

    private void InitExploredTiles(EntityId heroId) {
        var counter = progression.CurrentQuestProgression.GetCounterValue(CurrentQuestProgression.ECounterType.ETileExplored, heroId);

        exploredTiles.text = counter.ToString();
    }

    private int GetCounterForAllHeroes(CurrentQuestProgression.ECounterType counter) {
        var heroList = progression.HeroesProgression.GetSelectedHeroId();
        // Adds up the counter over every currently selected hero id, giving the denominator for
        // the share.
        return heroList.Sum(hero => progression.CurrentQuestProgression.GetCounterValue(counter, hero));
    }

    public void Dispose() {
        this.heroIcon.Dispose();
    }
}

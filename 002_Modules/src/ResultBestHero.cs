/*
 * Shows the chosen best hero on the result screen: its displayed model, localized name and class,
 * kill count, kill percentage and explored tiles, all read from the current quest progression.
 * SwitchHero can be called again with another hero and refreshes every field. Dispose releases the
 * displayer.
 */
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using I2.Loc;
using Modules.Character;
using Modules.Entity;
using Modules.Progression;
using TMPro;
using UnityEngine;

public class ResultBestHero : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI heroName;

    [SerializeField]
    private TextMeshProUGUI heroClass;

    [SerializeField]
    private TextMeshProUGUI defeatedMonsters;

    [SerializeField]
    private TextMeshProUGUI defeatedPercent;

    [SerializeField]
    private TextMeshProUGUI exploredTiles;

    [SerializeField]
    private HeroDisplayer herodisplay;
    
    public void SwitchHero(BaseHero hero) {
        herodisplay.DisplayHero(hero);
        SetupHeroInfos(hero);
        SetupHeroStats(hero);
    }

    private void SetupHeroInfos(BaseHero hero) {
        var entityModule = GameEngine.Module<IEntityModule>();
        var heroDungeonInfo = entityModule.GetHeroConfig(hero.Id);

        this.heroName.text = ScriptLocalization.Get(heroDungeonInfo.HeroName);
        this.heroClass.text = ScriptLocalization.Get(heroDungeonInfo.HeroClass);
    }

    private void SetupHeroStats(BaseHero hero) {
        var currentQuestProgression = GameEngine.Module<IProgressionModule>().CurrentQuestProgression;
        defeatedMonsters.text = currentQuestProgression.GetCounterValue(CurrentQuestProgression.ECounterType.EMonsterKilled, hero.Id).ToString();
        // The percentage uses a literal percent sign here, while the per-hero cards use a
        // localized template.
        this.defeatedPercent.text = string.Format("{0}%", GetHeroKillPercent(hero, currentQuestProgression));
        exploredTiles.text = currentQuestProgression.GetCounterValue(CurrentQuestProgression.ECounterType.ETileExplored, hero.Id).ToString();
    }

    private int GetHeroKillPercent(BaseHero hero, ICurrentQuestProgression progression) {
        var heroList = GameEngine.Module<IProgressionModule>().HeroesProgression.GetSelectedHeroId();
        var allCounter = heroList.Sum(id => progression.GetCounterValue(CurrentQuestProgression.ECounterType.EMonsterKilled, id));
        var heroCounter = progression.GetCounterValue(CurrentQuestProgression.ECounterType.EMonsterKilled, hero.Id);
        // This is the same floored share as on the hero cards: 5 kills out of 8 gives 62.5, which
        // is returned as 62. When total kills are zero, the result is 0.
        return allCounter > 0 ? Mathf.FloorToInt(heroCounter / (float)allCounter * 100) : 0;
    }
    

    public void Dispose() {
        this.herodisplay.Dispose();
    }
}

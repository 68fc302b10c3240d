/*
 * Fills the end-of-run results panel with the difficulty name, the elapsed time, monsters killed
 * and tiles explored, each with a new-record badge. Init must be called first: it fetches the
 * progression and session modules and the current and previous records, and the four helpers then
 * read those fields. Kill and tile totals add up the current run's counters over every selected
 * hero. A badge shows when the new value beats the previous best, where a lower time counts as
 * better.
 */
using System.Linq;
using Core.DataTypes;
using Core.Interface;
using Modules.Progression;
using TMPro;
using UnityEngine;



public class ResultSummaryStats : MonoBehaviour
{
    //time
    private const int scPerHour = 3600;
    private const int scPerMinute = 60;

    //children
    [SerializeField]
    private TextMeshProUGUI difficulty;
    [SerializeField]
    private TextMeshProUGUI time;
    [SerializeField]
    private TextMeshProUGUI vilainKilled;
    [SerializeField]
    private TextMeshProUGUI exploredTiles;

    [SerializeField]
    GameObject timePanel;

    [SerializeField]
    GameObject newBestTime;
    [SerializeField]
    GameObject newBestKills;
    [SerializeField]
    GameObject newBestTiles;

    [SerializeField]
    [LocId]
    private string timeFormatLoc;

    #region private fields
    private IProgressionModule progression;
    private IGameSessionModule session;
    private ICurrentQuestProgression newProgression;
    private QuestProgressionInfo oldProgression;
    #endregion

    #region Public Methods

    public void Init()
    {
        //get references to modules
        progression = GameEngine.Module<IProgressionModule>();
        session = GameEngine.Module<IGameSessionModule>();

        //set progression references
        newProgression = progression.CurrentQuestProgression;
        // The win is registered before the results show, so they compare with the records as they
        // stood before it. An endless run is registered apart, by hero count, and compares with those.
        oldProgression = session.IsEndlessMode
            ? progression.EndlessProgression.PreviousProgression
            : progression.QuestProgression.PreviousProgression;

        //init visual
        InitDifficulty();
        InitTime();
        InitDefeatedMonsters();
        InitExploredTiles();
    }
    #endregion
    #region Private Methods

    private void InitDifficulty()
    {
        var locId = progression.GetDifficultyConfig(session.Difficulty).LocId;
        // The difficulty config supplies a localization key, which is resolved to the displayed
        // name.
        difficulty.text = I2.Loc.ScriptLocalization.Get(locId);
    }

    private void InitTime()
    {
        bool isEndlessMode = session.IsEndlessMode;

        // A lower time is the better record, so the badge shows when the previous best is larger
        // than this run's timer.
        newBestTime.SetActive(oldProgression.BestTime > newProgression.Timer);
        timePanel.SetActive(!isEndlessMode);
        //only show time if not on endless mode
        if (isEndlessMode)
        {
            return;
        }

        // A timer of 125.7 gives 2 minutes and (int)5.7 = 5 seconds, shown as 2:05; seconds under
        // 10 get a leading zero, and minutes are not capped at 60.
        int minutes = (int)(newProgression.Timer / scPerMinute);
        int seconds = (int)(newProgression.Timer - (minutes * scPerMinute));
        time.text = minutes + ":" + (seconds < 10 ? "0" + seconds : seconds.ToString());
    }

    private void InitDefeatedMonsters()
    {
        int monstersDefeated = GetCounterForAllHeroes(
            CurrentQuestProgression.ECounterType.EMonsterKilled);
        vilainKilled.text = monstersDefeated.ToString();
        // Strictly greater, so equalling the old record shows no badge.
        newBestKills.SetActive(monstersDefeated > oldProgression.BestKillCount);
    }
    
    private void InitExploredTiles()
    {
        int tilesExplored = GetCounterForAllHeroes(
            CurrentQuestProgression.ECounterType.ETileExplored);
        exploredTiles.text = tilesExplored.ToString();
        newBestTiles.SetActive(tilesExplored > oldProgression.BestTileExplored);
    }

    private int GetCounterForAllHeroes(CurrentQuestProgression.ECounterType counter)
    {
        var heroesId = progression.HeroesProgression.GetSelectedHeroId();
        // Adds up the counter for each selected hero; with no hero selected the result is 0.
        return heroesId.Sum(hero => progression.CurrentQuestProgression.GetCounterValue(counter, hero));
    }

    #endregion
}

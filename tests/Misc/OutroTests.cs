using Core.Enum;
using Core.Interface;
using Modules.Progression;
using Tests.Quest;
using UnityEngine;
using Xunit;

namespace Tests.Misc
{
    /// <summary>
    /// The final quest, Quest_11, won from the map: its first win at a difficulty shows the outro
    /// (kept in the slot), which a key closes into the chest screen; a later win goes straight to
    /// the chests.
    /// </summary>
    public class OutroTests : QuestGame
    {
        [Fact]
        public void TheFinalQuestsFirstWinShowsTheOutro_AKeyOpensTheChests_TheRestartedQuestsWinDoesNot()
        {
            StartToTheMainMenu();
            NewGameToTheMap();
            RecordWinsThenTheMap("Node11/Button", "Quest_01", "Quest_02", "Quest_03", "Quest_04", "Quest_05",
                "Quest_06", "Quest_07", "Quest_08", "Quest_09", "Quest_10");
            StartQuestOnTheMap("Node11/Button", "Quest 11: The Final Lair", 1, "ArtusCimber", "Dragonbait");
            PlayToTheEnd();
            Assert.True(Phases.Win);

            WaitFor("OutroScreen(Clone)/Text", 600);
            Assert.Contains("The final lair falls silent.", DeviceEvents.Screen());
            EngineLoop.RunFrames(30);
            Assert.Null(GameObject.Find("OpenChestScreen(Clone)"));
            DeviceEvents.Handle("key Space");
            WaitFor("OpenChestScreen(Clone)/Title/Text", 600);
            WaitUntil(() => GameObject.Find("OutroScreen(Clone)") == null);
            IQuestProgression quests = GameEngine.Module<IProgressionModule>().QuestProgression;
            Assert.True(quests.IsOutroScreenShown(EDifficulty.Normal));
            Assert.False(quests.IsOutroScreenShown(EDifficulty.Hard));

            // The results' Restart plays the quest again; its win shows the chests alone.
            OpenTheChestsToTheResults();
            CloseTheLevelUps();
            UnityEngine.Random.InitState(1);
            Click("Result(Clone)/Restart");
            WaitFor("GameLoading(Clone)/Fill", 600);
            CloseNarrative();
            WaitForHeroTurn();
            PlayToTheEnd();
            Assert.True(Phases.Win);
            WaitFor("OpenChestScreen(Clone)/Title/Text", 600);
            Assert.Null(GameObject.Find("OutroScreen(Clone)"));
            AssertNoError();
        }
    }
}

using Core.Enum;
using Core.Interface;
using UnityEngine;
using Xunit;

namespace Tests.Progression
{
    /// <summary>
    /// The ask for a Steam review on the shipped data, as the map's intro raises it once the game
    /// over phase has counted the quests won in a row; the popup's buttons give the choice.
    /// </summary>
    public class RateGameTests : ShippedGame
    {
        /// <summary>
        /// Quests won in a row, then back to the map as the end of a quest goes, its intro played.
        /// </summary>
        private void WinQuestsAndReturnToMap(int quests)
        {
            for (int i = 0; i < quests; i++)
                RateGameManager.IncrementConsecutiveQuestCount();
            GameEngine.Module<IGameSessionModule>().ReturnToMap();
            WaitUntil(() => GameEngine.Module<IScreenModule>().CurrentState == EScreenState.Map && GameObject.Find("Map(Clone)") != null);
            EngineLoop.RunFrames(60);
        }

        [Fact]
        public void ThreeQuestsWonInARowAskOnce_YesOpensTheReviewPage()
        {
            // The counts are kept for the session, in statics.
            RateGameManager.ResetConsecutiveQuestCount();
            RateGameManager.ResetCraftingCount();
            StartToTheMainMenu();
            NewGameToTheMap();
            WaitUntil(() => GameObject.Find("TwoButtonPopup(Clone)") == null);

            WinQuestsAndReturnToMap(2);
            Assert.Null(GameObject.Find("RateGameScreen(Clone)"));

            WinQuestsAndReturnToMap(1);
            Assert.Contains("Enjoying the game?", DeviceEvents.Screen());
            Assert.True(GameEngine.Module<ISaveModule>().GameSave.RateGameDone);
            Click("RateGameScreen(Clone)/YesButton");
            WaitUntil(() => !GameEngine.Module<IScreenModule>().IsScreenLoaded(EScreen.RateGameScreen));
            Assert.Contains("overlay web page https://store.example/app/3000000/review", Log.ToString());

            WinQuestsAndReturnToMap(3);
            Assert.Null(GameObject.Find("RateGameScreen(Clone)"));
            AssertNoError();
        }
    }
}

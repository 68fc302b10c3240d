using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Progression;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Quest
{
    /// <summary>
    /// A quest past the first, opened on the map by Quest_01's recorded win, played from its
    /// node on the shipped data as Quest_01 is.
    /// </summary>
    public class LaterQuestTests : QuestGame
    {
        [Fact]
        public void Quest2OpenedByQuest1sWinStartsFromItsNodeWithItsIntroductionAndReachesItsFirstHeroTurn()
        {
            StartToTheMainMenu();
            NewGameToTheMap();
            WaitUntil(() => GameObject.Find("TwoButtonPopup(Clone)") == null);
            // As the game over phase records a won quest, then the result screen goes back to the map.
            GameEngine.Module<IProgressionModule>().QuestProgression.RegisterNewProgression(new QuestId("Quest_01"), new QuestProgressionInfo(EDifficulty.Normal, 0f, 0, 0));
            GameEngine.Module<IGameSessionModule>().ReturnToMap();
            string node = "Map(Clone)/Scroll/Content/Nodes/Node2/Button";
            WaitUntil(() => GameObject.Find(node) != null && GameObject.Find(node).GetComponent<Button>().interactable, 600);

            Click(node);
            WaitUntil(() => GameObject.Find("Map(Clone)/QuestInfo/Title")?.GetComponent<TMPro.TextMeshProUGUI>().text == "Quest 2: The Sewers");
            Click("Map(Clone)/QuestInfo/Start");
            Click("CharacterSelection(Clone)/Heroes/Hero0/NotSelected");
            Click("CharacterSelection(Clone)/Heroes/Hero3/NotSelected");
            Click("CharacterSelection(Clone)/StartButton");
            WaitFor("Narrative(Clone)/Centered", 1500);
            Assert.Contains("The sewers stink of rot.", DeviceEvents.Screen());
            CloseNarrative();
            WaitForHeroTurn();

            Assert.Equal("Quest_02", GameEngine.Module<IGameSessionModule>().CurrentQuestData.QuestId.ToString());
            Assert.Equal(2, Phases.Heroes.Count);
            Assert.Contains("Defeat a monster", DeviceEvents.Screen());
            AssertNoError();
        }
    }
}

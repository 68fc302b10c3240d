using System.IO;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Progression;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Progression
{
    /// <summary>
    /// The progression on the shipped quest graph (each quest needs the one before), as the game
    /// over phase records won quests, kept with the slot into the next session.
    /// </summary>
    public class ProgressionTests : ShippedGame
    {
        private static IQuestProgression Quests => GameEngine.Module<IProgressionModule>().QuestProgression;

        private static bool Interactable(string node)
        {
            return GameObject.Find("Map(Clone)/Scroll/Content/Nodes/" + node + "/Button").GetComponent<Button>().interactable;
        }

        [Fact]
        public void AWonQuestUnlocksTheNext_ItsBestResultsComeBackWithTheSlotAndOpenItsNodes()
        {
            QuestId quest1 = new QuestId("Quest_01");
            QuestId quest2 = new QuestId("Quest_02");
            StartToTheMainMenu();
            NewGameToTheMap();
            WaitUntil(() => GameObject.Find("TwoButtonPopup(Clone)") == null);
            Assert.True(Quests.IsQuestUnlocked(quest1));
            Assert.False(Quests.IsQuestUnlocked(quest2));

            Quests.RegisterNewProgression(quest1, new QuestProgressionInfo(EDifficulty.Hard, 300f, 4, 12));
            Quests.RegisterNewProgression(quest1, new QuestProgressionInfo(EDifficulty.Normal, 200f, 2, 15));
            Assert.True(Quests.IsQuestUnlocked(quest2));
            Assert.False(Quests.IsQuestUnlocked(new QuestId("Quest_03")));
            GameEngine.Module<IProgressionModule>().SaveProgression();

            // The next session resumes the slot.
            Directory.Delete(Path.Combine(Root, "Game_Data", "Resources"));
            StartToTheMainMenu();
            Click("MainMenu(Clone)/Menu/MainMenuPanel/ResumeButton");
            WaitFor("Map(Clone)/Scroll/Content/Nodes/Node2");
            EngineLoop.RunFrames(30);

            QuestProgressionInfo best = Quests.GetProgression(quest1);
            Assert.Equal(EDifficulty.Hard, best.BestDifficulty);
            Assert.Equal(200f, best.BestTime);
            Assert.Equal(4, best.BestKillCount);
            Assert.Equal(15, best.BestTileExplored);
            Assert.Equal(2, Quests.NbQuestCompleted);
            Assert.Equal(quest1, Quests.LastQuest);
            // Hard counts 2 of 3; the tutorial's entry, made when its node first reads it, counts in full.
            Assert.Equal(5f / 36f, GameEngine.Module<IProgressionModule>().GetOverallProgression(ESlots.SLOT_0));
            Assert.True(Interactable("Node1"));
            Assert.True(Interactable("Node2"));
            Assert.False(Interactable("Node3"));
            AssertNoError();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.GamePhases;
using Modules.Progression;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Quest
{
    /// <summary>
    /// A quest past the first, opened on the map by the recorded wins before it, played from its
    /// node on the shipped data as Quest_01 is: each narrative read and closed as it comes, to the
    /// quest's win.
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

        /// <summary>The quests before it won at Normal, then the quest's node on the map, started with two heroes.</summary>
        private void StartAfterTheQuestsBefore(int quest, string title)
        {
            StartToTheMainMenu();
            NewGameToTheMap();
            string node = "Node" + quest + "/Button";
            RecordWinsThenTheMap(node, Enumerable.Range(1, quest - 1).Select(n => "Quest_" + n.ToString("00")).ToArray());
            StartQuestOnTheMap(node, title, 1, "ArtusCimber", "Dragonbait");
        }

        [Fact]
        public void Quest8sFirstCryptTileShowsItsNarrative_ThenTheQuestIsWon()
        {
            StartAfterTheQuestsBefore(8, "Quest 8: The Temple");
            PlayToTheEnd();
            Assert.True(Phases.Win);
            Assert.Equal(new[] { "Smoke curls from a crypt. Something stirs inside.", "The path is clear. Find the way out." }, Narratives);
            AssertNoError();
        }

        [Fact]
        public void Quest9sFirstBlowOnAWarriorShowsItsNarrative_ItsWinShowsTheVictorysBeforeTheChests()
        {
            StartAfterTheQuestsBefore(9, "Quest 9: The Jungle Gate");
            PlayToTheEnd();
            Assert.True(Phases.Win);
            Assert.Equal(new[] { "The warrior reels from the blow." }, Narratives);

            WaitFor("Narrative(Clone)/Centered", 600);
            Assert.Contains("The jungle gate stands open. The drums fall silent.", DeviceEvents.Screen());
            Assert.Null(GameObject.Find("OpenChestScreen(Clone)"));
            CloseNarrative();
            WaitFor("OpenChestScreen(Clone)/Title/Text", 600);
            AssertNoError();
        }

        [Fact]
        public void Quest10sWin_BackOnTheMap_ShowsItsNarrative()
        {
            StartAfterTheQuestsBefore(10, "Quest 10: The Lost City");
            PlayToTheEnd();
            Assert.True(Phases.Win);
            OpenTheChestsToTheResults();
            CloseTheLevelUps();
            Click("Result(Clone)/BackToMap");

            WaitFor("Map(Clone)/Scroll", 600);
            WaitUntil(() =>
            {
                Answer();
                return GameObject.Find("Narrative(Clone)") == null && !Phases.IsPaused;
            }, 600);
            Assert.Equal("Word of the lost city spreads. Only the final lair remains.", Narratives.Last());
            AssertNoError();
        }

        [Fact]
        public void Quest11sGuardianSpawnsWithItsNarrativeMusicAndName_TakesItsTurns_ItsDeathWinsTheQuest()
        {
            StartAfterTheQuestsBefore(11, "Quest 11: The Final Lair");
            bool named = false, bossMusic = false;
            var spells = new List<string>();
            BaseVillain guardian = null;
            Watch = () =>
            {
                named |= GameObject.Find(Hud + "VilainName/Text")?.GetComponent<TMPro.TextMeshProUGUI>().text == "Lair Guardian";
                bossMusic |= Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip?.name == "MUSIC_BossFight_In");
                if (guardian == null && Phases.Bosses.Count > 0)
                {
                    guardian = (BaseVillain)Phases.Bosses[0];
                    guardian.OnAfterSpellUsed += (spell, result) => spells.Add(spell.Id + (Phases.CurrentPhase is VilainPhase ? " in the villain phase" : ""));
                }
            };
            PlayToTheEnd();

            Assert.True(named);
            Assert.True(bossMusic);
            Assert.Contains("GuardianBolt in the villain phase", spells);
            Assert.True(guardian.IsDead());
            Assert.Equal(new[] { "The Lair Guardian rises from its throne.", "The Lair Guardian crumbles to dust." }, Narratives);
            Assert.True(Phases.Win);
            WaitFor("OutroScreen(Clone)/Text", 600);
            AssertNoError();
        }
    }
}

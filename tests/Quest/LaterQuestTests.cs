/*
 * Each test opens a later quest by recording Normal wins for every quest numbered below it, then
 * starting it from its map node with seed 1 and the heroes ArtusCimber and Dragonbait. Play then
 * runs through the QuestGame helpers. Items are clicked by square, turns are ended, and
 * PlayToTheEnd plays on by itself. The screen text, the log and the Narratives list that Answer
 * fills are checked as play goes. Quest 11 also sets Watch, which Answer runs on each frame it is
 * called, to catch passing HUD states while the quest plays out.
 */
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.GamePhases;
using Modules.Progression;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    /// <summary>
    /// A quest past the first, opened on the map by the recorded wins of the quests before it,
    /// played from its node on the shipped data to its win, its objective's text and counter
    /// following the heroes' play, each narrative read and closed as it comes; the final quest's
    /// first win shows the outro.
    /// </summary>
    public class LaterQuestTests : QuestGame
    {
        /// <summary>
        /// A new game on the map, the quests before it won, then its node, Start and two heroes, to
        /// the first hero turn.
        /// </summary>
        private void StartLaterQuest(int number, string title)
        {
            StartToTheMainMenu();
            NewGameToTheMap();
            // The new game's popup must be gone before the map's nodes are clicked.
            WaitUntil(() => GameObject.Find("TwoButtonPopup(Clone)") == null);
            string node = "Node" + number + "/Button";
            // For number 4 this clicks "Node4/Button" after recording Quest_01, Quest_02 and
            // Quest_03. The "00" format pads the numbers. For number 1 the range is empty, so no
            // win is recorded.
            RecordWinsThenTheMap(node, Enumerable.Range(1, number - 1).Select(n => "Quest_" + n.ToString("00")).ToArray());
            // Seed 1 fixes the dice before the board is set up, so each run of a quest draws the
            // same board.
            StartQuestOnTheMap(node, title, 1, "ArtusCimber", "Dragonbait");
            // Checks that the session opened the padded id, e.g. quest 2 gives "Quest_02", and not
            // the node's neighbour.
            Assert.Equal("Quest_" + number.ToString("00"), GameEngine.Module<IGameSessionModule>().CurrentQuestData.QuestId.ToString());
        }

        private static string Objective(string text, int count, int max)
        {
            // The HUD's objective line with TextMeshPro colour markup. For example, ("Light 2
            // braziers", 1, 2) gives "Light 2 braziers (<color=#ffe390>1</color>/2)".
            return text + " (<color=#ffe390>" + count + "</color>/" + max + ")";
        }

        private static void AssertObjective(string text, int count, int max)
        {
            // A substring match, so other text on the screen does not matter.
            Assert.Contains(Objective(text, count, max), DeviceEvents.Screen());
        }

        /// <summary>
        /// A click on the start tile's count-th item, the two side by side amid its spawners so
        /// each hero stands beside both, until the objective counts it.
        /// </summary>
        private void UseItemBeside(string objective, int count, int max = 2)
        {
            // The count-th item stands at (count, 1): the first at (1, 1) and the second at (2,
            // 1). The wait fails with "not counted" after 600 frames.
            ClickSquare(new SquareId(count, 1));
            WaitUntil(() => DeviceEvents.Screen().Contains(Objective(objective, count, max)), 600, "not counted");
        }

        /// <summary>The quest's environment: its board scene, its ambience and music playing, not the other's.</summary>
        private static void AssertBoardAndMusic(string scene, string environment)
        {
            Assert.Equal(scene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.NotNull(GameObject.Find("SoundModule/MUSIC_Ambient_" + environment));
            Assert.NotNull(GameObject.Find("SoundModule/MUSIC_OOC_" + environment));
            // Picks the other environment's ambient track: any environment but "Jungle" checks
            // that the jungle track is absent.
            Assert.Null(GameObject.Find("SoundModule/MUSIC_Ambient_" + (environment == "Jungle" ? "Dungeon" : "Jungle")));
        }

        private void AssertWon()
        {
            // The phases' Win flag is awaited first, then the HUD's victory title. AssertNoError
            // runs last, so errors raised during the win sequence also fail the test.
            WaitUntil(() => Phases.Win, 600, "no win");
            WaitFor(Hud + "Victory/Title", 600);
            AssertNoError();
        }

        [Theory]
        [InlineData(2, "Quest 2: The Sewers", "Collect 2 lost relics")]
        [InlineData(3, "Quest 3: The Crypt", "Light 2 braziers")]
        [InlineData(4, "Quest 4: The Forest Road", "Disarm 2 snares")]
        public void EachHeroUsesTheStartTilesItemBesideIt_TheCounterFollowsToTheWin(int quest, string title, string objective)
        {
            StartLaterQuest(quest, title);
            AssertObjective(objective, 0, 2);

            // The first hero uses item 1. WaitForHeroTurn lets its action finish before End Turn
            // can be clicked. EndTurn hands over to the next hero, which uses item 2.
            UseItemBeside(objective, 1);
            WaitForHeroTurn();
            EndTurn();
            UseItemBeside(objective, 2);
            AssertWon();
        }

        [Fact]
        public void Quest5_TheHeroesExploreUntilTheyFindTwoChambers()
        {
            StartLaterQuest(5, "Quest 5: The Old Mine");
            AssertObjective("Find 2 chambers", 0, 2);

            // The counter is sampled after every turn, because reaching 2/2 ends the quest and the
            // 1/2 text then no longer shows.
            bool oneFound = false;
            // At most 20 turns, and the loop stops early once the game is over.
            for (int turn = 0; turn < 20 && !Phases.GameOver; turn++)
            {
                WalkToAnEdge();
                if (Phases.CurrentPhase is HeroPhase && Phases.CanEndTurn)
                    EndTurn();
                else
                    PlayUntilAHeroTurn();
                oneFound |= DeviceEvents.Screen().Contains("Find 2 chambers (<color=#ffe390>1</color>/2)");
            }
            Assert.True(oneFound);
            AssertWon();
        }

        [Fact]
        public void Quest6_TheOpenedChestBringsTheAmbush_TheHeroesHoldOutTwoTurns()
        {
            StartLaterQuest(6, "Quest 6: The Ruined Keep");
            Assert.Contains("Open the keep's chest", DeviceEvents.Screen());
            // A hero outside column 2 ends its turn, so the next hero clicks the chest at (3, 1).
            if (SquareOf(Phases.CurrentHero).x != 2)
                EndTurn();

            ClickSquare(new SquareId(3, 1));
            // Opening the chest shows a narrative that pauses the phases until it is closed.
            CloseNarrative();
            WaitForHeroTurn();
            AssertObjective("Hold out for 2 turns", 0, 2);
            EndTurn();
            // The ambush's encounter is logged at the first End Turn after the chest is opened.
            Assert.Contains("## Encounter ## InGame/Encounters/Ambush/Name_ID", Log.ToString());
            AssertObjective("Hold out for 2 turns", 1, 2);
            EndTurn();
            AssertWon();
        }

        [Fact]
        public void Quest7_TheVaultsSearchCountsItsRelicAndItsChest()
        {
            StartLaterQuest(7, "Quest 7: The Swamp");
            AssertObjective("Search the vault", 0, 2);
            Assert.Contains("Find the relic", DeviceEvents.Screen());
            Assert.Contains("Open the chest", DeviceEvents.Screen());

            UseItemBeside("Search the vault", 1);
            // The first use is logged as a relic reward, so the vault's search counts the relic
            // before the chest.
            Assert.Contains("GameAnalytics: design reward:quest_item:item_relic", Log.ToString());
            WaitForHeroTurn();
            EndTurn();
            UseItemBeside("Search the vault", 2);
            AssertWon();
        }

        [Fact]
        public void Quest8sFirstCryptTileShowsItsNarrative_ThenTheQuestIsWon()
        {
            StartLaterQuest(8, "Quest 8: The Temple");
            AssertBoardAndMusic("BoardGame", "Dungeon");
            PlayToTheEnd();
            Assert.True(Phases.Win);
            // An exact, ordered match. Answer adds a text only when it differs from the last one,
            // so a narrative read over several frames counts once.
            Assert.Equal(new[] { "Smoke curls from a crypt. Something stirs inside.", "The path is clear. Find the way out." }, Narratives);
            AssertNoError();
        }

        [Fact]
        public void Quest9sFirstBlowOnAWarriorShowsItsNarrative_ItsWinShowsTheVictorysBeforeTheChests()
        {
            StartLaterQuest(9, "Quest 9: The Jungle Gate");
            AssertBoardAndMusic("BoardGame_Jungle", "Jungle");
            var drawn = new List<string>();
            // Subscribed after the quest has started, so only tiles created by exploration are
            // recorded.
            Board.OnTileCreation += tiles => drawn.Add(tiles.Id.ToString());
            PlayToTheEnd();
            Assert.True(Phases.Win);
            // The jungle's tiles and the required exit only.
            Assert.Contains("JungleRuins", drawn);
            Assert.All(drawn, id => Assert.Contains(id, new[] { "JungleRuins", "JunglePath", "Exit" }));
            Assert.Equal(new[] { "The warrior reels from the blow." }, Narratives);

            // After the win a narrative shows first. The chest screen only comes once it is
            // closed.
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
            StartLaterQuest(10, "Quest 10: The Lost City");
            PlayToTheEnd();
            Assert.True(Phases.Win);
            OpenTheChestsToTheResults();
            CloseTheLevelUps();
            Click("Result(Clone)/BackToMap");

            WaitFor("Map(Clone)/Scroll", 600);
            // Back on the map, Answer keeps closing narratives until none is shown and the phases
            // are no longer paused.
            WaitUntil(() =>
            {
                Answer();
                return GameObject.Find("Narrative(Clone)") == null && !Phases.IsPaused;
            }, 600);
            Assert.Equal("Word of the lost city spreads. Only the final lair remains.", Narratives.Last());
            AssertNoError();
        }

        [Fact]
        public void Quest11sGuardianSpawnsWithItsNarrativeMusicAndName_TakesItsTurns_ItsDeathWinsTheQuest_TheFirstWinShowsTheOutro()
        {
            StartLaterQuest(11, "Quest 11: The Final Lair");
            bool named = false, bossMusic = false, boltLogged = false;
            var spells = new List<string>();
            BaseVillain guardian = null;
            // The flags are OR-ed, so a state seen on any single frame stays recorded.
            Watch = () =>
            {
                named |= GameObject.Find(Hud + "VilainName/Text")?.GetComponent<TMPro.TextMeshProUGUI>().text == "Lair Guardian";
                bossMusic |= Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip?.name == "MUSIC_BossFight_In");
                boltLogged |= GameObject.Find(Hud + "Log/Lines")?.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.text.Contains(" casts Guardian bolt on ")) == true;
                // The guardian is taken the first time a boss exists, so its spell handler is
                // subscribed only once.
                if (guardian == null && Phases.Bosses.Count > 0)
                {
                    guardian = (BaseVillain)Phases.Bosses[0];
                    // Each spell is tagged when it is cast in the villain phase, which tells the
                    // guardian's own turns apart from other phases.
                    guardian.OnAfterSpellUsed += (spell, result) => spells.Add(spell.Id + (Phases.CurrentPhase is VilainPhase ? " in the villain phase" : ""));
                }
            };
            PlayToTheEnd();

            Assert.True(named);
            // The HUD, faded out for the guardian's intro, is faded back in after it.
            Assert.Equal(1f, GameObject.Find("Hud(Clone)").GetComponent<CanvasGroup>().alpha);
            Assert.True(bossMusic);
            Assert.True(boltLogged);
            Assert.Contains("GuardianBolt in the villain phase", spells);
            Assert.True(guardian.IsDead());
            Assert.Equal(new[] { "The Lair Guardian rises from its throne.", "The Lair Guardian crumbles to dust." }, Narratives);
            Assert.True(Phases.Win);

            // The final quest's first win at a difficulty shows the outro (kept in the slot), which a
            // key closes into the chest screen.
            WaitFor("OutroScreen(Clone)/Text", 600);
            Assert.Contains("The final lair falls silent.", DeviceEvents.Screen());
            // Thirty frames pass with the outro still up, which shows that the chest screen waits
            // for the key.
            EngineLoop.RunFrames(30);
            Assert.Null(GameObject.Find("OpenChestScreen(Clone)"));
            DeviceEvents.Handle("key Space");
            WaitFor("OpenChestScreen(Clone)/Title/Text", 600);
            WaitUntil(() => GameObject.Find("OutroScreen(Clone)") == null);
            IQuestProgression quests = GameEngine.Module<IProgressionModule>().QuestProgression;
            // The outro is recorded for the difficulty that was played, Normal, and not for Hard.
            Assert.True(quests.IsOutroScreenShown(EDifficulty.Normal));
            Assert.False(quests.IsOutroScreenShown(EDifficulty.Hard));

            // The results' Restart plays the quest again; its win shows the chests alone.
            OpenTheChestsToTheResults();
            CloseTheLevelUps();
            // The same seed before Restart, so the replay draws the same board.
            UnityEngine.Random.InitState(1);
            Click("Result(Clone)/Restart");
            WaitFor("GameLoading(Clone)/Fill", 600);
            CloseNarrative();
            WaitForHeroTurn();
            PlayToTheEnd();
            Assert.True(Phases.Win);
            WaitFor("OpenChestScreen(Clone)/Title/Text", 600);
            // The outro flag is already set from the first win, so the second win goes straight to
            // the chests.
            Assert.Null(GameObject.Find("OutroScreen(Clone)"));
            AssertNoError();
        }
    }
}

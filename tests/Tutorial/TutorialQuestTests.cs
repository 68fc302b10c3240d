using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.GamePhases;
using Modules.Progression;
using Tests.Quest;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Tutorial
{
    /// <summary>
    /// The tutorial quest played from the Player's start on the shipped data: "Play the tutorial" on
    /// the skip offer, Start on the Tutorial node, then its steps as a user follows them: popups,
    /// hints, the board arrow, the focused HUD buttons, input locked until each step's event and
    /// the forced die; the win reveals the map.
    /// </summary>
    public class TutorialQuestTests : QuestGame
    {
        private const string Map = "Map(Clone)/";
        private const string Popup = "TutorialPopup(Clone)/";

        public override void Dispose()
        {
            DiceRoller.diceHackActive = false;
            base.Dispose();
        }

        private static bool Interactable(string path)
        {
            return GameObject.Find(path).GetComponent<Button>().interactable;
        }

        private void WaitForPopup(string text)
        {
            WaitUntil(() => GameObject.Find(Popup + "Text")?.GetComponent<TMPro.TextMeshProUGUI>().text == text, 1500, text);
        }

        /// <summary>Waits for the popup with its text, then confirms it.</summary>
        private void ConfirmPopup(string text)
        {
            WaitForPopup(text);
            Click(Popup + "Confirm");
            WaitUntil(() => GameObject.Find(Popup) == null);
            EngineLoop.RunFrames(5);
        }

        /// <summary>A key for the end of turn, a click on the square and one on the HUD's end of turn: the hero stays where it is, in its turn.</summary>
        private void AssertLocked(SquareId square)
        {
            IEntity hero = Phases.CurrentHero;
            SquareId at = SquareOf(hero);
            DeviceEvents.Handle("key Space");
            ClickSquare(square);
            DeviceEvents.Handle("click " + HeroSection + "EndTurn");
            EngineLoop.RunFrames(60);
            Assert.True(Phases.CurrentPhase is HeroPhase && ReferenceEquals(Phases.CurrentHero, hero) && SquareOf(hero) == at, Phases.CurrentPhase + " " + Phases.CurrentHero.Id + " " + SquareOf(hero) + DeviceEvents.Screen());
        }

        [Fact]
        public void PlayingTheTutorialFromTheMapTeachesEachStep_ItsWinRevealsTheMapAndOpensQuest1()
        {
            StartToTheMainMenu();
            NewGameToTheMap(false);
            WaitUntil(() => GameObject.Find("TwoButtonPopup(Clone)") == null);
            EngineLoop.RunFrames(30);
            Assert.True(Interactable(Map + "Scroll/Content/Node0/Button"));
            Assert.Null(GameObject.Find(Map + "Scroll/Content/Nodes"));
            Assert.Null(GameObject.Find(Map + "Heroes/Hero0"));

            // Start skips character selection and loads the board with the tutorial's heroes, its
            // first hero playing first.
            Click(Map + "Scroll/Content/Node0/Button");
            WaitUntil(() => GameObject.Find(Map + "QuestInfo/Title")?.GetComponent<TMPro.TextMeshProUGUI>().text == "Tutorial");
            Click(Map + "QuestInfo/Start");
            WaitFor("GameLoading(Clone)", 600);
            Assert.Null(GameObject.Find("CharacterSelection(Clone)"));
            CloseNarrative();
            ConfirmPopup("Welcome! Heroes play in turn: each one moves, then acts.");
            Assert.Equal(new[] { "ArtusCimber", "Asharra" }, Phases.Heroes.Select(h => h.Id.ToString()));
            Assert.Same(Phases.Heroes[0], Phases.CurrentHero);
            Assert.Equal(new SquareId(1, 1), SquareOf(Phases.CurrentHero));

            // The hint and the board's arrow show the one square a click moves the hero to.
            WaitFor("TutorialHint(Clone)/Text");
            Assert.Contains("Click the marked square to move there.", DeviceEvents.Screen());
            Assert.NotNull(GameObject.Find(Hud + "Anchored/HudAnchoredItem(Clone)/TutorialArrow(Clone)"));
            AssertLocked(new SquareId(2, 3));
            Act(new SquareId(1, 3));
            Assert.Equal(new SquareId(1, 3), SquareOf(Phases.CurrentHero));
            Assert.Null(GameObject.Find(Hud + "Anchored/HudAnchoredItem(Clone)"));

            // Then only the focused end of turn goes on: it explores the tile beyond, whose monster
            // holds the game under its popup.
            WaitForPopup("At the edge of a tile, end the turn to explore what lies beyond.");
            AssertLocked(new SquareId(1, 2));
            ConfirmPopup("At the edge of a tile, end the turn to explore what lies beyond.");
            WaitFor("TutorialFocus(Clone)/Arrow");
            Click(HeroSection + "EndTurn");
            WaitUntil(() => GameObject.Find("TutorialFocus(Clone)") == null);
            // The monster's popup holds the exploration until it is confirmed.
            WaitForPopup("A monster! It hunts the hero who found it, in the villain phase.");
            EngineLoop.RunFrames(60);
            Assert.IsType<ExplorationPhase>(Phases.CurrentPhase);
            ConfirmPopup("A monster! It hunts the hero who found it, in the villain phase.");
            IEntity monster = Phases.Heroes[0].Monsters.Single();
            Assert.Equal(new SquareId(1, 6), SquareOf(monster));

            // The second hero opens the chest beside it and ends its turn on the focused button;
            // the encounter that follows waits for its Continue.
            ConfirmPopup("Now the second hero. Click the chest beside it to open it.");
            Assert.Same(Phases.Heroes[1], Phases.CurrentHero);
            Act(new SquareId(3, 1));
            Assert.Single(Phases.ChestOpened);
            Click(HeroSection + "EndTurn");
            ConfirmPopup("No new tile was found: an encounter strikes. Click Continue to face it.");
            Click(Hud + "General/Phases/Encounter/Continue");

            // The first hero steps beside the monster, picks its focused power and strikes the
            // marked monster with the forced critical hit, which wins the quest.
            ConfirmPopup("Step next to the monster, pick a power, then click the monster.");
            Assert.Same(Phases.Heroes[0], Phases.CurrentHero);
            Act(new SquareId(1, 5));
            WaitFor("TutorialFocus(Clone)/Arrow");
            Assert.True(DiceRoller.diceHackActive);
            Assert.Equal(EHitResult.CriticalHit, DiceRoller.hackResult);
            Click(Hud + "Player/Powers/Slot0");
            EngineLoop.RunFrames(5);
            ClickSquare(new SquareId(1, 6));
            WaitUntil(() => monster.IsDead());
            Assert.Contains("CriticalHit from HACK", Log.ToString());
            CloseNarrative();
            WaitFor(Hud + "Victory/Title", 1500);
            Assert.True(Phases.Win);

            // The chests, the results, and their Back to map.
            OpenTheChestsToTheResults();
            EngineLoop.RunFrames(60);
            if (GameObject.Find("LevelUpScreen(Clone)") != null)
                CloseTheLevelUps();
            Click("Result(Clone)/BackToMap");

            // Leaving the quest stops the steps and frees the die. The map is revealed once, and
            // Quest_01 opens when the tutorial's path reaches it.
            WaitUntil(() => GameObject.Find(Map + "Scroll/Content/Nodes/Node1/Button") != null, 1500);
            Assert.False(GameEngine.Module<ITutorialModule>().IsTutorialInProgress());
            Assert.False(DiceRoller.diceHackActive);
            Assert.NotNull(GameObject.Find(Map + "Heroes/Hero0"));
            Assert.True(GameEngine.Module<ITutorialModule>().IsTutorialCompleted(ETutorialSteps.MapRevealed));
            Assert.False(Interactable(Map + "Scroll/Content/Nodes/Node1/Button"));
            WaitUntil(() => Interactable(Map + "Scroll/Content/Nodes/Node1/Button"));
            Assert.Null(GameObject.Find(Map + "ArmoryHint/Tip"));
            AssertNoError();
        }

        [Fact]
        public void LaterVisitsToTheRevealedMapShowTheArmoryAndXpHintsInTurn_TwiceEach()
        {
            StartToTheMainMenu();
            NewGameToTheMap();
            var shown = new System.Collections.Generic.List<string>();
            for (int visit = 0; visit < 6; visit++)
            {
                WaitFor(Map + "MainMenuButton");
                EngineLoop.RunFrames(30);
                shown.Add(GameObject.Find(Map + "ArmoryHint/Tip") != null ? "armory" : GameObject.Find(Map + "XpHint/Tip") != null ? "xp" : "none");
                Click(Map + "MainMenuButton");
                Click("MainMenu(Clone)/Menu/MainMenuPanel/ResumeButton");
            }
            // The first visit reveals the map; each hint counts two showings.
            Assert.Equal(new[] { "none", "armory", "xp", "armory", "xp", "none" }, shown);
            AssertNoError();
        }

        [Fact]
        public void AHeroFallingWhileSurgesRemainShowsTheSurgeHint_CountedAsItsOwnStep()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            ITutorialModule tutorial = GameEngine.Module<ITutorialModule>();

            // As a monster's blow takes its last hit points.
            BaseHero hero = Phases.CurrentHero;
            hero.ReceiveDamage(HitPoints(hero), new DiceRoller.DiceRollResult(), SpawnMonster(new SquareId(0, 1)), EAttackTags.Melee | EAttackTags.Physical);

            WaitFor(Hud + "General/SurgeHint/ToolTip/Title");
            Assert.Contains("Healing surge", DeviceEvents.Screen());
            Assert.Equal(1, tutorial.GetTutorialCompleteOccurence(ETutorialSteps.HealingSurgeHint));
            Assert.Equal(1, tutorial.GetTutorialCompleteOccurence(ETutorialSteps.TutorialQuestComplete));
            Click(Hud + "General/SurgeHint/ToolTip/CloseButton");
            Assert.Null(GameObject.Find(Hud + "General/SurgeHint/ToolTip"));
            AssertNoError();
        }
    }
}

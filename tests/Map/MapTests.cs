/*
 * Runs the shipped game from its start to the world map and checks the map's UI. It finds objects
 * by hierarchy path, clicks or hovers them through DeviceEvents, then reads their text, sprites
 * and Button.interactable. Every test except the first enters through ToTheMap. The first walks
 * the new-game screens itself so it can check what lies between them. Each test ends with
 * AssertNoError.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Progression;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Map
{
    /// <summary>
    /// The world map from the Player's start on the shipped data: a new game on slot 0, the
    /// skip-tutorial offer answered, then the map's nodes, heroes, XP bar and buttons clicked.
    /// </summary>
    public class MapTests : ShippedGame
    {
        /// <summary>
        /// Paths run from the Map(Clone) root. Node0 sits under Scroll/Content, and the other quest
        /// nodes sit under Scroll/Content/Nodes.
        /// </summary>
        private const string Map = "Map(Clone)/";
        private const string Nodes = Map + "Scroll/Content/Nodes/";

        /// <summary>
        /// If nothing is at the path, Find returns null and this throws instead of returning text.
        /// </summary>
        private static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<TMP_Text>().text;
        }

        private static bool Interactable(string path)
        {
            return GameObject.Find(path).GetComponent<Button>().interactable;
        }

        /// <summary>A new game to the map, the skip offer answered and its popup gone.</summary>
        private void ToTheMap(bool skipTutorial = true)
        {
            // Waits for the skip popup to go, then runs 30 more frames before the caller reads the
            // map.
            StartToTheMainMenu();
            NewGameToTheMap(skipTutorial);
            WaitUntil(() => GameObject.Find("TwoButtonPopup(Clone)") == null);
            EngineLoop.RunFrames(30);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheMapHidesTheMainMenuUnderTheSkipOffer_TheTutorialNodeIsOfferedEitherWay_SkippingRevealsTheRest(bool skip)
        {
            StartToTheMainMenu();
            Click("MainMenu(Clone)/Menu/MainMenuPanel/NewGameButton");
            Click("MainMenu(Clone)/Menu/NewGamePanel/Slot0/Empty/NewButton");
            // Waiting for interactable as well as existence keeps the click from landing on a
            // button that ignores it.
            WaitUntil(() => GameObject.Find("IntroductionScreen(Clone)/ContinueButton") != null
                && GameObject.Find("IntroductionScreen(Clone)/ContinueButton").GetComponent<Button>().interactable);
            Click("IntroductionScreen(Clone)/ContinueButton");
            WaitFor("TwoButtonPopup(Clone)/FirstButton");
            Assert.Null(GameObject.Find("MainMenu(Clone)"));

            // Per the asserts below, FirstButton skips the tutorial and SecondButton keeps it.
            Click(skip ? "TwoButtonPopup(Clone)/FirstButton" : "TwoButtonPopup(Clone)/SecondButton");
            WaitUntil(() => GameObject.Find("TwoButtonPopup(Clone)") == null);
            EngineLoop.RunFrames(30);

            // Node0 is interactable either way, while Node1, Endless and Hero3 exist only after a
            // skip.
            Assert.True(Interactable(Map + "Scroll/Content/Node0/Button"));
            Assert.Equal(skip, GameObject.Find(Nodes + "Node1") != null);
            Assert.Equal(skip, GameObject.Find(Nodes + "Endless") != null);
            Assert.Equal(skip, GameObject.Find(Map + "Heroes/Hero3") != null);
            if (skip)
            {
                Assert.True(Interactable(Nodes + "Node1/Button"));
                // Node2 must exist to be read here, but only Node1 is open.
                Assert.False(Interactable(Nodes + "Node2/Button"));
            }
            AssertNoError();
        }

        [Fact]
        public void AHeroIconOpensItsPanelWithPreviewAndPowers_AQuestClickClosesIt()
        {
            ToTheMap();

            Click(Map + "Heroes/Hero1");
            // The preview's RawImage is enabled some frames after the click, so the panel is read
            // only once it is on.
            WaitUntil(() => GameObject.Find(Map + "HeroPanel/Preview").GetComponent<RawImage>().enabled);
            Assert.Equal("Asharra", Text(Map + "HeroPanel/Name"));
            Assert.Equal("Mage", Text(Map + "HeroPanel/ClassName"));
            Assert.Equal("AsharraClass", GameObject.Find(Map + "HeroPanel/Class").GetComponent<Image>().sprite.name);
            Assert.Equal("Arcane Focus", Text(Map + "HeroPanel/Infos/AbilityTitle"));
            Assert.Equal("10", Text(Map + "HeroPanel/Infos/HitPoints"));
            // The surge value: 10 max hit points / surge value 4, plus no bonus, at 100%.
            Assert.Equal("2", Text(Map + "HeroPanel/Infos/Surge"));
            // The hero's visual is shown by the preview's camera rig, on the UI layer.
            GameObject visual = GameObject.Find("HeroRenderer(Clone)/Anchor/HeroVisual(Clone)");
            Assert.Equal(LayerMask.NameToLayer("UI"), visual.layer);
            // The powers bar shows a slot for each of the hero's slots with a power, with its icon.
            Assert.NotNull(GameObject.Find(Map + "HeroPanel/Infos/Powers"));
            // Slots 0 to 3 are checked. A slot may be absent, but one that exists must get a
            // sprite, which may arrive some frames after the panel opens.
            for (int i = 0; i < 4; i++)
            {
                string slot = Map + "HeroPanel/Infos/Powers/Slot" + i;
                WaitUntil(() => GameObject.Find(slot) == null || GameObject.Find(slot).GetComponent<Image>().sprite != null);
            }

            Click(Map + "Scroll/Content/Node0/Button");
            Assert.Null(GameObject.Find(Map + "HeroPanel"));
            WaitFor(Map + "QuestInfo");
            // The hero renderer is checked only after one more frame has run past QuestInfo's
            // appearance.
            EngineLoop.RunFrame();
            Assert.Null(GameObject.Find("HeroRenderer(Clone)"));
            AssertNoError();
        }

        [Fact]
        public void TheXpBarShowsThePlayersExperience_TheLevelButtonTheComingRewards()
        {
            ToTheMap();
            // A new player has 0 of 102 XP at level 1.
            Assert.Equal("0 / 102 XP", Text(Map + "XpBar/Xp"));
            Assert.Equal("Level 1", Text(Map + "XpBar/LevelButton/Level"));

            IPlayerProgression player = GameEngine.Module<IProgressionModule>().PlayerProgression;
            player.AddExperience(51);
            Assert.Equal("51 / 102 XP", Text(Map + "XpBar/Xp"));
            // 51 of 102 fills the bar to 0.5, checked to three decimal places.
            Assert.Equal(0.5f, GameObject.Find(Map + "XpBar/Fill").GetComponent<Image>().fillAmount, 3);

            // The pointer on the level button shows the next level's rewards (level 2: a common
            // chest) and the next significant ones (level 3: a hero slot and a chest).
            Assert.Null(GameObject.Find(Map + "LevelPopup"));
            DeviceEvents.Handle("hover " + Map + "XpBar/LevelButton");
            Assert.Equal("Level 2", Text(Map + "LevelPopup/Next/Title"));
            Assert.Equal("Common chest", Text(Map + "LevelPopup/Next/Layout/ChestReward(Clone)/Description"));
            Assert.Equal("At level 3", Text(Map + "LevelPopup/Significant/Title"));
            Assert.Equal(2, GameObject.Find(Map + "LevelPopup/Significant/Layout").transform.childCount);
            Assert.Equal("Next: new hero slot", Text(Map + "LevelPopup/Significant/Layout/HeroSlotReward(Clone)"));
            // Hovering another object removes the popup.
            DeviceEvents.Handle("hover " + Map + "XpBar/Xp");
            Assert.Null(GameObject.Find(Map + "LevelPopup"));
            AssertNoError();
        }

        [Fact]
        public void AQuestNodeShowsItsRewardsPerDifficulty_TheTutorialOnlyNormal_EndlessOpensItsOwn()
        {
            ToTheMap();

            Click(Map + "Scroll/Content/Node0/Button");
            WaitUntil(() => GameObject.Find(Map + "QuestInfo/Title") != null && Text(Map + "QuestInfo/Title") == "Tutorial");
            // The tutorial shows 100xp and offers no Hard choice.
            Assert.Equal("100xp", Text(Map + "QuestInfo/Xp"));
            Assert.False(Interactable(Map + "QuestInfo/Hard"));

            Click(Nodes + "Endless");
            // Clicking another node while QuestInfo is open changes its title, so the test waits
            // on that rather than on the panel.
            WaitUntil(() => Text(Map + "QuestInfo/Title") == "Endless Dungeon");
            Assert.Equal("700xp", Text(Map + "QuestInfo/Xp"));
            Assert.True(Interactable(Map + "QuestInfo/Hard"));
            Click(Map + "QuestInfo/Horrific");
            // On Horrific, 2100xp is three times the 700xp shown before it, with 1050 gold and 3
            // chests.
            Assert.Equal("1050", Text(Map + "QuestInfo/Gold"));
            Assert.Equal("2100xp", Text(Map + "QuestInfo/Xp"));
            Assert.Equal("3", Text(Map + "QuestInfo/Chests"));
            Assert.Equal("Explore and defeat as many monsters as you can.", Text(Map + "QuestInfo/Objective"));
            AssertNoError();
        }

        [Fact]
        public void TheOptionsButtonOpensOptionsOverTheMap_TheMainMenuButtonGoesBackToTheMainMenu()
        {
            ToTheMap();

            Click(Map + "OptionsButton");
            WaitFor("Option(Clone)/BackButton");
            // Map(Clone) stays while the options are shown, and the test waits for Option(Clone)
            // to go before the next click.
            Assert.NotNull(GameObject.Find("Map(Clone)"));
            Click("Option(Clone)/BackButton");
            WaitUntil(() => GameObject.Find("Option(Clone)") == null);

            Click(Map + "MainMenuButton");
            WaitFor("MainMenu(Clone)/Menu/MainMenuPanel/ResumeButton");
            // The map is destroyed on the way back, and Resume is interactable after the new game
            // started in ToTheMap.
            Assert.Null(GameObject.Find("Map(Clone)"));
            Assert.True(GameObject.Find("MainMenu(Clone)/Menu/MainMenuPanel/ResumeButton").GetComponent<Button>().interactable);
            AssertNoError();
        }
    }
}

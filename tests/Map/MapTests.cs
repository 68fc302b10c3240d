using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Progression;
using Modules.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Map
{
    using Xunit;

    /// <summary>The world map, as a player enters it and clicks its nodes and buttons.</summary>
    public class MapTests
    {
        private const string Map = "Screens/Map(Clone)/";

        private static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<TextMeshProUGUI>().text;
        }

        private static bool Interactable(string path)
        {
            return GameObject.Find(path).GetComponent<Button>().interactable;
        }

        [Fact]
        public void TheIntroductionScreenOpensTheMapOnceClosedAndIsRecordedAsShown()
        {
            using (new MapGame())
            {
                IQuestProgression quests = MapGame.Module<IProgressionModule>().QuestProgression;
                Assert.False(quests.IsIntroScreenShown());
                // As the main menu does for a slot whose introduction was never shown.
                IScreenModule screens = MapGame.Module<IScreenModule>();
                MapGame.Wait(screens.LoadScreen(EScreen.IntroductionScreen));
                screens.ShowScreen(EScreen.IntroductionScreen);
                EngineLoop.RunFrame();
                Assert.False(Interactable("Screens/IntroductionScreen(Clone)/Continue"));

                MapGame.Until(() => Interactable("Screens/IntroductionScreen(Clone)/Continue"));
                MapGame.Click("Screens/IntroductionScreen(Clone)/Continue");
                MapGame.Until(() => screens.IsShown(EScreen.Map));
                Assert.False(screens.IsScreenLoaded(EScreen.IntroductionScreen));
                Assert.True(quests.IsIntroScreenShown());
                Assert.True(MapGame.Module<ISaveModule>().GetSelectedSlotSave().QuestProgressionSave.IntroScreenShown);
                MapGame.NoErrors();
            }
        }

        [Fact]
        public void AFinishedQuestDrawsItsPathOnTheMapAndTheNextNodeOpensWhenTheLineArrives()
        {
            using (new MapGame())
            {
                MapGame.PastTutorial();
                MapGame.EnterMap();
                Assert.False(Interactable(Map + "Scroll/Content/Nodes/Node1/Button"));
                // As the game-over phase records a won quest, then the result screen goes back to the map.
                MapGame.Module<IProgressionModule>().QuestProgression.RegisterNewProgression(new QuestId("Tutorial"), new QuestProgressionInfo(EDifficulty.Normal, 0f, 0, 0));
                MapGame.ReturnToMap();
                Transform nodes = GameObject.Find(Map + "Scroll/Content/Nodes").transform;
                var lines = new List<string>();
                foreach (Transform child in nodes)
                {
                    if (child.name.StartsWith("Line"))
                        lines.Add(child.name);
                }
                Assert.Equal(1, lines.FindAll(n => n == "Line(Clone)").Count);
                Assert.Equal(10, lines.FindAll(n => n == "LineLocked(Clone)").Count);
                // The view is centred on the frontier: the first node whose next quest is locked.
                Assert.Equal(new Vector2(-250f, 0f), GameObject.Find(Map + "Scroll/Content").GetComponent<RectTransform>().anchoredPosition);
                Assert.True(Interactable(Map + "Scroll/Content/Nodes/Node0/Button"));
                Assert.False(Interactable(Map + "Scroll/Content/Nodes/Node1/Button"));

                MapGame.Until(() => Interactable(Map + "Scroll/Content/Nodes/Node1/Button"));
                MapGame.Until(() => GameObject.Find(Map + "QuestInfo/Xp") != null && Text(Map + "QuestInfo/Xp") == "10xp");
                Assert.NotNull(GameObject.Find(Map + "Scroll/Content/Nodes/Node1/Selected"));
                Assert.False(Interactable(Map + "Scroll/Content/Nodes/Node2/Button"));
                MapGame.NoErrors();
            }
        }

        [Fact]
        public void TheFirstVisitOffersToSkipTheTutorial_SkippingRevealsTheMap_LaterVisitsAlternateTheHints()
        {
            using (new MapGame())
            {
                MapGame.EnterMap();
                Assert.Contains("Skip the tutorial?", MapGame.Screen());
                Assert.Null(GameObject.Find(Map + "Scroll/Content/Nodes"));
                Assert.Null(GameObject.Find(Map + "HeroButton"));

                MapGame.Click("Screens/TwoButtonPopup(Clone)/First");
                MapGame.Until(() => GameObject.Find(Map + "Scroll/Content/Nodes") != null);
                Assert.DoesNotContain("Skip the tutorial?", MapGame.Screen());
                Assert.NotNull(GameObject.Find(Map + "HeroButton"));
                ITutorialModule tutorial = MapGame.Module<ITutorialModule>();
                Assert.True(tutorial.IsTutorialCompleted(ETutorialSteps.TutorialQuestComplete));
                Assert.True(tutorial.IsTutorialCompleted(ETutorialSteps.MapRevealed));
                Assert.Null(GameObject.Find(Map + "ArmoryHint/Tip"));

                // Each later visit shows the hint seen fewer times, the armory's first.
                MapGame.ReturnToMap();
                Assert.NotNull(GameObject.Find(Map + "ArmoryHint/Tip"));
                Assert.Null(GameObject.Find(Map + "XpHint/Tip"));
                MapGame.Click(Map + "ArmoryHint/Tip/Close");
                Assert.Null(GameObject.Find(Map + "ArmoryHint/Tip"));
                MapGame.ReturnToMap();
                Assert.NotNull(GameObject.Find(Map + "XpHint/Tip"));
                Assert.Null(GameObject.Find(Map + "ArmoryHint/Tip"));
                Assert.Equal(1, tutorial.GetTutorialCompleteOccurence(ETutorialSteps.ArmoryHint));
                Assert.Equal(1, tutorial.GetTutorialCompleteOccurence(ETutorialSteps.XpBarHint));
                MapGame.NoErrors();
            }
        }

        [Fact]
        public void AHeroClickedOnTheMapOpensItsPanelWithPreviewAndPowers_AQuestClickClosesIt()
        {
            using (new MapGame())
            {
                MapGame.PastTutorial();
                MapGame.EnterMap();

                MapGame.Click(Map + "HeroButton");
                MapGame.Until(() => GameObject.Find(Map + "HeroPanel/Preview").GetComponent<RawImage>().enabled);
                Assert.NotNull(GameObject.Find(Map + "HeroPanel/Class").GetComponent<Image>().sprite);
                Assert.Equal("10", Text(Map + "HeroPanel/Infos/HitPoints"));
                // The hero's visual is shown by the preview's camera rig, on the UI layer.
                GameObject visual = GameObject.Find("HeroRenderer(Clone)/Anchor/HeroVisual(Clone)");
                Assert.NotNull(visual);
                Assert.Equal(LayerMask.NameToLayer("UI"), visual.layer);
                // The powers bar shows the hero's equipped power in each slot.
                MapGame.Until(() => GameObject.Find(Map + "HeroPanel/Infos/Powers/Slot1").GetComponent<Image>().sprite != null);
                Assert.NotNull(GameObject.Find(Map + "HeroPanel/Infos/Powers/Slot0").GetComponent<Image>().sprite);

                MapGame.Click(Map + "Scroll/Content/Nodes/Node0/Button");
                Assert.Null(GameObject.Find(Map + "HeroPanel"));
                MapGame.Until(() => GameObject.Find(Map + "QuestInfo") != null);
                EngineLoop.RunFrame();
                Assert.Null(GameObject.Find("HeroRenderer(Clone)"));
                MapGame.NoErrors();
            }
        }

        [Fact]
        public void TheXpBarFollowsThePlayersExperience_TheLevelButtonShowsTheComingRewards()
        {
            using (new MapGame())
            {
                MapGame.PastTutorial();
                MapScreen map = MapGame.EnterMap();
                Assert.Contains("Tester", Text(Map + "LevelButton/Level"));
                IPlayerProgression player = MapGame.Module<IProgressionModule>().PlayerProgression;
                player.AddExperience(50);
                Assert.Equal(50f / player.GetRequiredExperience(2), GameObject.Find(Map + "LevelButton").GetComponent<Image>().fillAmount, 3);

                Assert.Null(GameObject.Find(Map + "LevelPopup"));
                // As the level button's pointer enter calls it.
                map.OnPointerEnterLevelUpButton();
                // Level 2 gives a chest; level 3, the next with more than a common chest, a hero slot too.
                Assert.Equal(1, GameObject.Find(Map + "LevelPopup/Next/Layout").transform.childCount);
                Assert.Equal(2, GameObject.Find(Map + "LevelPopup/Significant/Layout").transform.childCount);
                Assert.Contains("chest", MapGame.Screen());
                map.OnPointerExitLevelUpButton();
                Assert.Null(GameObject.Find(Map + "LevelPopup"));
                MapGame.NoErrors();
            }
        }

        [Fact]
        public void AQuestAndADifficultyPickedOnTheMapOpenCharacterSelectionForThem()
        {
            using (new MapGame())
            {
                MapGame.PastTutorial();
                MapGame.EnterMap();

                MapGame.Click(Map + "Scroll/Content/Nodes/Node0/Button");
                MapGame.Until(() => GameObject.Find(Map + "QuestInfo/Title") != null && Text(Map + "QuestInfo/Title") == "Tutorial");
                Assert.Equal("1xp", Text(Map + "QuestInfo/Xp"));
                Assert.True(Interactable(Map + "QuestInfo/Normal"));
                Assert.False(Interactable(Map + "QuestInfo/Hard"));

                MapGame.Click(Map + "Endless");
                MapGame.Until(() => Text(Map + "QuestInfo/Xp") == "100xp");
                Assert.True(Interactable(Map + "QuestInfo/Hard"));
                MapGame.Click(Map + "QuestInfo/Hard");
                Assert.Equal("200", Text(Map + "QuestInfo/Gold"));
                Assert.Equal("200xp", Text(Map + "QuestInfo/Xp"));
                Assert.Equal("2", Text(Map + "QuestInfo/Chests"));

                MapGame.Click(Map + "QuestInfo/Start");
                MapGame.Until(() => MapGame.Module<IScreenModule>().IsShown(EScreen.CharacterSelection) && !MapGame.Module<IScreenModule>().IsShown(EScreen.Map));
                IGameSessionModule session = MapGame.Module<IGameSessionModule>();
                Assert.Equal(new QuestId("EndlessDungeon"), session.CurrentQuestData.QuestId);
                Assert.Equal(EDifficulty.Hard, session.Difficulty);
                Assert.True(session.IsEndlessMode);
                MapGame.NoErrors();
            }
        }
    }
}

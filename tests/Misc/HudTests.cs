using Core.Enum;
using Core.Interface;
using Modules.GamePhases;
using Tests.Quest;
using UnityEngine;
using Xunit;

namespace Tests.Misc
{
    /// <summary>
    /// The HUD of Quest_01's board as the shipped data makes it: its counters, the end phase key,
    /// and the pause menu that Escape opens over it.
    /// </summary>
    public class HudTests : QuestGame
    {
        [Fact]
        public void TheHudCountsGoldAndSurges_TheEndPhaseKeyEndsTheHeroTurn()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            string screen = DeviceEvents.Screen();
            Assert.Contains("Gold \"0\"", screen);
            Assert.Contains("Surges \"x2\"", screen);
            Assert.Contains("End turn", screen);

            DeviceEvents.Handle("key Space");
            WaitUntil(() => !(Phases.CurrentPhase is HeroPhase));
            AssertNoError();
        }

        [Fact]
        public void EscapeStopsTheGameUnderThePauseMenu_ItsOptionsOpenOverIt_ResumeGoesOn()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            IScreenModule screens = GameEngine.Module<IScreenModule>();

            DeviceEvents.Handle("key Escape");
            WaitFor("PauseMenu(Clone)/Menu/Resume");
            Assert.True(Phases.IsPaused);
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("Restart", DeviceEvents.Screen());
            Assert.Contains("Main menu", DeviceEvents.Screen());
            // The game's time stands still under the menu.
            float time = Time.time;
            EngineLoop.RunFrames(60);
            Assert.Equal(time, Time.time);

            // Its options open over it, and Back returns to it.
            Click("PauseMenu(Clone)/Menu/Options");
            WaitUntil(() => screens.IsShown(EScreen.Option));
            Click("Option(Clone)/BackButton");
            WaitUntil(() => !screens.IsScreenLoaded(EScreen.Option));
            Assert.True(screens.IsShown(EScreen.PauseMenu));
            Assert.True(Phases.IsPaused);

            Click("PauseMenu(Clone)/Menu/Resume");
            WaitUntil(() => !screens.IsScreenLoaded(EScreen.PauseMenu) && !Phases.IsPaused);
            Assert.Equal(1f, Time.timeScale);
            Click(HeroSection + "EndTurn");
            WaitUntil(() => !(Phases.CurrentPhase is HeroPhase));
            AssertNoError();
        }
    }
}

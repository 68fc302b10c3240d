using System.Linq;
using System.Text.RegularExpressions;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.GamePhases;
using Tests.Quest;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Misc
{
    /// <summary>
    /// The HUD of Quest_01's board as the shipped data makes it: its counters, the end phase key,
    /// the pause menu that Escape opens over it, the life bars, combat log, turn-order strip,
    /// floating texts, tooltips and phase sections.
    /// </summary>
    public class HudTests : QuestGame
    {
        /// <summary>A text as it reads, without its rich-text tags.</summary>
        private static string Plain(string text)
        {
            return Regex.Replace(text, "<[^>]*>", "");
        }

        private static string[] Texts(string path)
        {
            return GameObject.Find(Hud + path).GetComponentsInChildren<TMP_Text>().Select(t => Plain(t.text)).ToArray();
        }

        private static string LifeBarOf(BaseCharacter character)
        {
            return Plain(Object.FindObjectsOfType<LifeBar>().Single(b => b.Owner == character).GetComponentInChildren<TMP_Text>().text);
        }

        /// <summary>The turn-order strip's items in order: each one's entity and icon.</summary>
        private static string[] TurnOrder()
        {
            return Object.FindObjectsOfType<HeroMonsterQueueItem>().OrderBy(i => i.transform.GetSiblingIndex())
                .Select(i => i.Entity.Id + " " + i.Mover.GetComponentInChildren<Image>().sprite.name).ToArray();
        }

        [Fact]
        public void TheHudShowsLifeBars_TheCombatLog_TheTurnOrder_FloatingTexts_AndTooltips_ItsEncounterSectionClears()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            BaseHero first = Phases.CurrentHero, second = Phases.Heroes.Single(h => h != first);
            Assert.All(Phases.Heroes, h => Assert.Equal("10/10", LifeBarOf(h)));
            // The current hero's item shows its active icon.
            Assert.Equal(new[] { "Dragonbait IconHero_Dragonbait", "ArtusCimber IconPlaceholder" }, TurnOrder());
            DeviceEvents.Handle("hover " + Hud + "Player/Powers/Slot0");
            Assert.Contains("ToolTip(Clone)\n  Title \"Smite\"\n  Description \"Deals 3 damage to an enemy.\"", DeviceEvents.Screen());
            DeviceEvents.Handle("hover " + Hud + "General/Adrenaline/Activate");
            Assert.Equal(new[] { "Adrenaline", "Defeat monsters to fill the gauge. A rush now lasts 0 turns." }, Texts("General/Adrenaline/ToolTip"));

            // The first hero's walk explores a tile, whose monster hexes the party.
            Act(new SquareId(SquareOf(first).x, 3));
            EndTurn();
            var monster = (BaseMonster)first.Monsters.Single();
            Assert.All(Phases.Heroes, h => Assert.Equal("9/10", LifeBarOf(h)));
            Assert.Contains("Artus Cimber takes 1 damage", Texts("Log/Lines"));
            Assert.Equal(new[] { "ArtusCimber IconHero_ArtusCimber", "Dragonbait IconPlaceholder", "BatiriWarrior IconPlaceholder" }, TurnOrder());

            // The second drinks its potion, then walks onto the pit.
            Click(Hud + "Player/Inventory/Item0");
            WaitUntil(() => LifeBarOf(second) == "10/10" && Phases.CanEndTurn);
            Act(new SquareId(2, 2));
            Assert.Contains("Artus Cimber sets off a trap", Texts("Log/Lines"));
            Assert.Contains("Triggered", Texts("Texts"));
            PlayUntilAHeroTurn();

            // The first strikes the monster down: its damage text rises, the experience's follows.
            Act(ReachableSquareNear(SquareOf(monster)));
            Strike(monster, 2);
            WaitUntil(() => Texts("Texts").Contains("3"));
            WaitUntil(() =>
            {
                Answer();
                return Texts("Texts").Contains("+60 XP");
            });
            Assert.Contains("Batiri warrior is killed by Dragonbait", Texts("Log/Lines"));

            // Each encounter the adrenaline could cancel offers its one slot, whatever came before.
            for (int encounters = 0; encounters < 15; )
            {
                PlayUntilAHeroTurn();
                Click(HeroSection + "EndTurn");
                WaitUntil(() => !(Phases.CurrentPhase is HeroPhase));
                bool shown = false;
                WaitUntil(() =>
                {
                    GameObject slots = GameObject.Find(Hud + "General/Phases/Encounter/Powers");
                    if (slots != null && !shown)
                    {
                        shown = true;
                        encounters++;
                        Assert.Equal(1, slots.transform.childCount);
                    }
                    Answer();
                    return Phases.CurrentPhase is HeroPhase && Phases.CanEndTurn;
                }, 3000);
            }
            Assert.Null(GameObject.Find(Hud + "General/Phases/Encounter/Continue"));
            AssertNoError();
        }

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

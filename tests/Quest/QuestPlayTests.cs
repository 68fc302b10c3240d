using System;
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.GamePhases;
using Modules.Inventory;
using Modules.Traps;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    /// <summary>
    /// Quest_01 played as a user plays it, from the map to its end: the party positioned, a tile
    /// explored, its monster's spell card, the chest and the pit of the start tile, a kill with
    /// its experience and loot, the exit that wins; and a party that falls.
    /// </summary>
    public class QuestPlayTests : QuestGame
    {
        private readonly List<string> traps = new List<string>();
        private readonly Action<IEntity, TrapEntity, int, DiceRoller.DiceRollResult> onTrigger;
        private readonly Action<IEntity> onDodge;

        public QuestPlayTests()
        {
            onTrigger = (e, t, effects, roll) => traps.Add("triggered");
            onDodge = e => traps.Add("dodged");
            TrapEntity.OnTrapTrigger += onTrigger;
            TrapEntity.OnTrapDodge += onDodge;
        }

        public override void Dispose()
        {
            TrapEntity.OnTrapTrigger -= onTrigger;
            TrapEntity.OnTrapDodge -= onDodge;
            base.Dispose();
        }

        private static bool Beside(IEntity a, IEntity b)
        {
            SquareId p = SquareOf(a), q = SquareOf(b);
            return Math.Max(Math.Abs(p.x - q.x), Math.Abs(p.y - q.y)) == 1;
        }

        [Fact]
        public void APartyFromTheMapExploresFightsOpensTheChestMeetsThePitAndFindsTheExit()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");

            // Positioned by initiative on the start tile's hero spawners; the first may play.
            Assert.Equal(2, Phases.Heroes.Count);
            Assert.All(Phases.Heroes, h => Assert.Contains(Board.GetEntityOnSquare(SquareOf(h)), e => e.Type == EEntityType.HeroSpawner));
            Assert.Same(Phases.Heroes[0], Phases.CurrentHero);
            Assert.Contains("Defeat a monster", DeviceEvents.Screen());

            // The first hero walks to the top edge; its turn's end explores the tile beyond, whose
            // spawner brings a monster for that hero; the monster, out of reach, casts its hex on
            // every hero.
            BaseHero first = Phases.CurrentHero;
            Act(new SquareId(SquareOf(first).x, 3));
            Assert.Equal(3, SquareOf(first).y);
            EndTurn();
            Assert.NotNull(GameObject.Find("Board/Tile_0x1"));
            var monster = (BaseMonster)first.Monsters.Single();
            Assert.All(Phases.Heroes, h => Assert.Equal(9, HitPoints(h)));

            // The second hero opens the chest beside it, then walks onto the pit.
            BaseHero second = Phases.CurrentHero;
            Assert.NotSame(first, second);
            Act(new SquareId(3, 1));
            Assert.Equal(new[] { ERarity.Common }, Phases.ChestOpened);
            Act(new SquareId(2, 2));
            Assert.Single(traps);
            PlayUntilAHeroTurn();

            // The first hero goes at its monster with its first power until it falls: the kill's
            // experience, its loot shown and kept, the objective done.
            IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
            int items = inventory.GetItemsInInventory(first.InventoryId).Sum(i => i.Quantity);
            bool lootShown = false;
            for (int turn = 0; turn < 10 && !monster.IsDead(); turn++)
            {
                if (Phases.CurrentHero == first && !Beside(first, monster))
                    Act(ReachableSquareNear(SquareOf(monster)));
                if (Phases.CurrentHero == first && Phases.CanEndTurn && Phases.HeroCanDoAction && Beside(first, monster))
                {
                    Click(Hud + "Player/Powers/Slot0");
                    ClickSquare(SquareOf(monster));
                    WaitUntil(() => !Phases.CanEndTurn);
                    WaitUntil(() =>
                    {
                        lootShown |= GameObject.Find(Hud + "Loot/Item") != null;
                        Answer();
                        return Phases.CanEndTurn || !(Phases.CurrentPhase is HeroPhase);
                    }, 1500);
                }
                if (!monster.IsDead())
                {
                    if (Phases.CurrentPhase is HeroPhase && Phases.CanEndTurn)
                        EndTurn();
                    else
                        PlayUntilAHeroTurn();
                }
            }
            Assert.True(monster.IsDead());
            Assert.Equal(60, GameEngine.Module<IProgressionModule>().PlayerProgression.Experience);
            Assert.True(lootShown);
            Assert.Equal(items + 1, inventory.GetItemsInInventory(first.InventoryId).Sum(i => i.Quantity));

            // Then the heroes walk to an edge until the exit is found, which wins the quest.
            for (int turn = 0; turn < 10 && !Phases.GameOver; turn++)
            {
                if (Phases.CurrentPhase is HeroPhase && Phases.CanEndTurn)
                {
                    WalkToAnEdge();
                    if (Phases.CurrentPhase is HeroPhase && Phases.CanEndTurn)
                        EndTurn();
                }
                else
                    PlayUntilAHeroTurn();
            }
            Assert.True(Phases.Win);
            WaitFor(Hud + "Victory/Title");
            AssertNoError();
        }
   
        [Fact]
        public void APartyThatKeepsExploringFalls_TheDefeatOffersTheMapAndARestart()
        {
            StartQuest01(2, "ArtusCimber", "Dragonbait");

            for (int turn = 0; turn < 60 && !(Phases.CurrentPhase is GameOverPhase); turn++)
            {
                WalkToAnEdge();
                if (Phases.CurrentPhase is HeroPhase && Phases.CanEndTurn)
                    EndTurn();
                else
                    PlayUntilAHeroTurn();
            }

            Assert.IsType<GameOverPhase>(Phases.CurrentPhase);
            Assert.False(Phases.Win);
            Assert.Equal(0, Phases.HealingSurgeNb);
            WaitFor(Hud + "Defeat/Map");
            Assert.Contains("Defeat", DeviceEvents.Screen());
            Assert.Contains("Restart", DeviceEvents.Screen());

            // Restart plays the quest again from its loading screen, with the party whole.
            Click(Hud + "Defeat/Restart");
            WaitFor("GameLoading(Clone)/Fill", 600);
            CloseNarrative();
            WaitForHeroTurn();
            Assert.All(Phases.Heroes, h => Assert.Equal(10, HitPoints(h)));
            AssertNoError();
        }
    }
}

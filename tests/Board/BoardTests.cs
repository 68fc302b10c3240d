using System;
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Interface;
using Modules.Character;
using Modules.GamePhases;
using Modules.Traps;
using Tests.Quest;
using UnityEngine;
using Xunit;

namespace Tests.Board
{
    /// <summary>
    /// The board's rules on Quest_01's shipped start tile, clicked as a user plays: a walk around
    /// a monster in the way, paid with the move token first; the pit beside the hero, whose
    /// disarm roll may set it off; the pit walked into, dodged or set off.
    /// </summary>
    public class BoardTests : QuestGame
    {
        private static readonly SquareId PitSquare = new SquareId(2, 2);

        private readonly List<string> traps = new List<string>();
        private readonly Action<IEntity, TrapEntity, int, DiceRoller.DiceRollResult> onTrigger;
        private readonly Action<IEntity> onDodge;
        private readonly Action<IEntity, DiceRoller.DiceRollResult> onDisarm;

        public BoardTests()
        {
            onTrigger = (e, t, effects, roll) => traps.Add("triggered");
            onDodge = e => traps.Add("dodged");
            onDisarm = (e, roll) => traps.Add("disarmed");
            TrapEntity.OnTrapTrigger += onTrigger;
            TrapEntity.OnTrapDodge += onDodge;
            TrapEntity.OnTrapDisarm += onDisarm;
        }

        public override void Dispose()
        {
            TrapEntity.OnTrapTrigger -= onTrigger;
            TrapEntity.OnTrapDodge -= onDodge;
            TrapEntity.OnTrapDisarm -= onDisarm;
            base.Dispose();
        }

        private static TrapEntity Pit => Board.GetEntityOnSquare(PitSquare).OfType<TrapEntity>().Single();

        [Fact]
        public void AClickBehindAMonsterWalksTheHeroAroundIt_TheMoveTokenGoesFirst_TheLastMoveEndsTheTurnByItself()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            BaseHero hero = Phases.CurrentHero;
            SpawnMonster(new SquareId(1, 2));
            var steps = new List<SquareId> { SquareOf(hero) };
            hero.OnMoveStep += (from, to) => steps.Add(to);
            var spent = new List<ActionTokenType>();
            ((HeroPhase)Phases.CurrentPhase).OnActionTokenUsedEvent += (token, type) => spent.Add(token.Type);

            Act(new SquareId(1, 3));
            Assert.Equal(new SquareId(1, 3), SquareOf(hero));
            Assert.Equal(3, steps.Count);
            Assert.DoesNotContain(new SquareId(1, 2), steps);
            Assert.Equal(new[] { ActionTokenType.Move }, spent);

            // With its last token moved, the hero has nothing left to pay a power with.
            Act(new SquareId(0, 3));
            Assert.Equal(new[] { ActionTokenType.Move, ActionTokenType.MoveOrAction }, spent);
            WaitUntil(() => !(Phases.CurrentPhase is HeroPhase));
            AssertNoError();
        }

        [Theory]
        [InlineData(2, "disarmed", 10, "Disarmed")]
        [InlineData(1, "triggered", 8, "Triggered")]
        public void AClickOnThePitBesideTheHeroRollsToDisarmItForTheAction_AFailedRollSetsItOff(int dice, string result, int hitPoints, string text)
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            BaseHero hero = Phases.CurrentHero;
            SquareId square = SquareOf(hero);

            UnityEngine.Random.InitState(dice);
            ClickSquare(PitSquare);
            WaitUntil(() => !Pit.Armed && Phases.CanEndTurn);

            Assert.Equal(new[] { result }, traps);
            // Its floating text rises over the board.
            Assert.Contains("Text \"" + text + "\"", DeviceEvents.Screen());
            Assert.Equal(square, SquareOf(hero));
            Assert.Equal(hitPoints, HitPoints(hero));
            Assert.False(Phases.HeroCanDoAction);
            Assert.True(Phases.HeroCanMove);
            AssertNoError();
        }

        [Theory]
        [InlineData(2, "dodged", 10, "Dodged")]
        [InlineData(5, "triggered", 8, "Triggered")]
        public void WalkingIntoThePitRollsToDodge_ADodgeLeavesItArmed_AFailedRollSetsItOff(int dice, string result, int hitPoints, string text)
        {
            StartQuest01(3, "ArtusCimber", "Dragonbait");
            BaseHero hero = Phases.CurrentHero;
            // Out of the pit's reach, a click on it is a walk.
            Act(new SquareId(0, 3));

            UnityEngine.Random.InitState(dice);
            Act(PitSquare);

            Assert.Equal(PitSquare, SquareOf(hero));
            Assert.Equal(new[] { result }, traps);
            // Its floating text rises over the board.
            Assert.Contains("Text \"" + text + "\"", DeviceEvents.Screen());
            Assert.Equal(hitPoints, HitPoints(hero));
            Assert.Equal(result == "dodged", Pit.Armed);
            AssertNoError();
        }
    }
}

/*
 * Drives Quest_01's villain phase through the HUD. ContinueUntil clicks an encounter card's
 * Continue while waiting on a condition. Each test ends the hero's turn or asks for a spell card
 * directly, then checks the board, hit points, lighting or spells used.
 */
using System;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Character;
using Modules.SpellCard;
using Tests.Quest;
using UnityEngine;
using Xunit;

namespace Tests.Phases
{
    /// <summary>
    /// The villain phase on Quest_01's shipped board: the encounter it draws for a hero whose turn
    /// found no tile, played once its card's Continue is clicked; the quiet, where the hero picks
    /// a monster; and a monster's turn, which plays the first of its behaviours whose conditions
    /// hold.
    /// </summary>
    public class VillainPhaseTests : QuestGame
    {
        /// <summary>
        /// Path prefix of the encounter card inside the HUD's phases section.
        /// </summary>
        private const string Encounter = Hud + "General/Phases/Encounter/";

        /// <summary>Clicks the encounter card's Continue, once its intro is done, until done holds.</summary>
        private void ContinueUntil(Func<bool> done)
        {
            // Counts frames so Continue is clicked only on every 20th one: frames 20, 40, 60 and
            // so on, while done is checked on every frame up to the 1500 limit.
            int frames = 0;
            WaitUntil(() =>
            {
                // The find guards against clicking before the card's Continue exists.
                if (++frames % 20 == 0 && GameObject.Find(Encounter + "Continue") != null)
                    DeviceEvents.Handle("click " + Encounter + "Continue");
                return done();
            }, 1500);
        }

        [Fact]
        public void ATurnThatFindsNoTileDrawsAnEncounter_ItsCardShown_ContinuePlaysItOnTheHero()
        {
            StartQuest01(3, "ArtusCimber", "Dragonbait");
            BaseHero hero = Phases.CurrentHero;

            Click(HeroSection + "EndTurn");
            // Ending the turn on this board draws the Falling rocks encounter, whose name is
            // waited for.
            WaitUntil(() => GameObject.Find(Encounter + "Name")?.GetComponent<TMPro.TextMeshProUGUI>().text == "Falling rocks", 600);
            Assert.Contains("The hero in play takes 1 damage.", DeviceEvents.Screen());
            // The card is only shown; the hero still has 10 hit points until Continue is clicked.
            Assert.Equal(10, HitPoints(hero));
            // The villain phase's light.
            WaitUntil(() => RenderSettings.ambientLight == new Color(1f, 0.5f, 0.5f, 1f), 200);

            // Continue plays the encounter, taking 1 hit point from 10 to 9.
            ContinueUntil(() => HitPoints(hero) == 9);
            PlayUntilAHeroTurn();
            // Play has moved on to another hero.
            Assert.NotSame(hero, Phases.CurrentHero);
            // The light goes back to white once the villain phase is over.
            WaitUntil(() => RenderSettings.ambientLight == Color.white, 200);
            AssertNoError();
        }

        [Fact]
        public void InTheQuietTheHeroPicksAMonster_ItComesForThatHero()
        {
            StartQuest01(37, "ArtusCimber", "Dragonbait");
            BaseHero hero = Phases.CurrentHero;

            Click(HeroSection + "EndTurn");
            // Continue is clicked until the quiet popup offers its Monster button.
            ContinueUntil(() => GameObject.Find("ItsQuietPopup(Clone)/Monster") != null);
            Assert.Contains("It's quiet... too quiet.", DeviceEvents.Screen());
            Click("ItsQuietPopup(Clone)/Monster");

            // The picked monster is assigned to this hero.
            WaitUntil(() => hero.Monsters.Count == 1, 600);
            SquareId square = SquareOf(hero.Monsters[0]), heroSquare = SquareOf(hero);
            // It lands within 2 squares on each axis; a hero on (1, 1) and a monster on (3, 0)
            // pass.
            Assert.True(Math.Abs(square.x - heroSquare.x) <= 2 && Math.Abs(square.y - heroSquare.y) <= 2);
            PlayUntilAHeroTurn();
            AssertNoError();
        }

        [Fact]
        public void AMonsterBesideItsHeroSpearsIt_WithoutCastingItsHex()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            // A monster on the square next to the hero's column at (0, 1).
            BaseMonster monster = SpawnMonster(new SquareId(0, 1));
            var used = new List<string>();
            // Records every spell the monster uses, by id.
            monster.OnAfterSpellUsed += (spell, result) => used.Add(spell.Id.ToString());
            int hexes = 0;
            // Counts spell cards cast, which must stay at none.
            Phases.OnSpellCardCast += (pending, card) => hexes++;

            EndTurn();

            // Only its spear is used, once.
            Assert.Equal(new[] { "BatiriSpear" }, used);
            Assert.Equal(0, hexes);
            AssertNoError();
        }

        [Fact]
        public void ASpellCardAskedForByPositionIsCastFromThere()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            var position = new Vector3(2f, 0f, 3f);

            // Asks for Hex cast from a world position rather than from an entity.
            ISpellCardRequest request = GameEngine.Module<IDatabasesHolder>().GetSpellCardRequest(new SpellCardWithPosition(new SpellCardId("Hex"), position, null));
            // The request is stepped until MoveNext returns false, within 60 steps.
            WaitUntil(() => !request.MoveNext(), 60);

            // A FakeEntity stands in as the caster, placed at the asked position.
            Assert.IsType<FakeEntity>(request.spellCard.Source);
            Assert.Equal(position, request.spellCard.Source.Position);
            AssertNoError();
        }

        [Fact]
        public void AMonsterSpawnedOnAHerosSquareTakesTheNearestFreeSquare()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            SquareId heroSquare = SquareOf(Phases.CurrentHero);

            // Spawning onto the hero's own square moves the monster off it.
            SquareId square = SquareOf(SpawnMonster(heroSquare));
            // The nearest free square is one step away: a hero on (1, 2) leaves (1, 3) or (0, 2),
            // a distance of 1.
            Assert.Equal(1, Math.Abs(square.x - heroSquare.x) + Math.Abs(square.y - heroSquare.y));
            AssertNoError();
        }
    }
}

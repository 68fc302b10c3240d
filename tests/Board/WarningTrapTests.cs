/*
 * Builds a small asset set holding a warning spell trap and a complex trap, then checks what each
 * does once a hero fails to dodge it. Both tests put a played hero on (0,0) and the trap on (1,0),
 * seed UnityEngine.Random, and run the board's move onto the trap square to its end, so the roll
 * is settled before any assertion. The warning test then draws a tile from the trap's square and
 * reads the tile-creation event; the complex test reads the hit points of both heroes.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Modules.Board;
using Modules.Character;
using Modules.Traps;
using Tests.Phases;
using Xunit;

namespace Tests.Board
{
    /// <summary>
    /// A warning trap and a complex trap, which no shipped tile holds: set off, the first makes the
    /// tiles revealed after it hard, the second's activation hits what its conditions pick.
    /// </summary>
    public class WarningTrapTests : PhasesGame
    {
        /// <summary>
        /// Both traps share dodge and disarm difficulty 12 and every list of effects is empty,
        /// except the complex trap's activation lists, which refer to its children Heroes (an
        /// AllHeroes condition) and Bolt (a PerformAttackSpell casting the Bolt attack spell).
        /// </summary>
        private const string Assets = @"
  ""Entities"": {""$type"": ""EntityDatabase"", ""database"": [
    {""id"": {""id"": ""ArtusCimber""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""ArtusCimber""}},
    {""id"": {""id"": ""EncounterFakeEntity""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Fake""}},
    {""id"": {""id"": ""WarningTrap""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""WarningTrap""}},
    {""id"": {""id"": ""ComplexTrap""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""ComplexTrap""}}]},
  ""SpellCards"": {""$type"": ""SpellCardDatabase"", ""database"": []},
  ""AttackSpells"": {""$type"": ""AttackSpellDatabase"", ""database"": [
    {""id"": {""id"": ""Bolt""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Bolt""}}]},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": {""$type"": ""ItemDatabase"", ""items"": []},
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""WarningTrap"": {""$type"": ""GameObject"", ""name"": ""WarningTrap"", ""components"": [{""$type"": ""StatsSystem"", ""defaultStatsSets"": [""HeroStats""]},
    {""$type"": ""WarningSpellTrapEntity"", ""id"": {""id"": ""WarningTrap""}, ""teamId"": {""id"": ""Monsters""}, ""type"": ""Trap"", ""genericToolTipInfos"": {},
      ""visualAsset"": {""assetBundle"": ""phases"", ""assetName"": ""TrapVisual""}, ""activeVisualAsset"": {""assetBundle"": ""phases"", ""assetName"": ""FX""},
      ""dodgeDifficulty"": 12, ""disarmDifficulty"": 12, ""triggerSfxId"": {""id"": """"}, ""disarmSfxId"": {""id"": """"}, ""triggerVfxId"": {""id"": """"},
      ""baseEffects"": [], ""targetingConditions"": [], ""trapEffects"": [], ""onActivationTargetingConditions"": [], ""onActivationTrapEffects"": [],
      ""onDeactivationTargetingConditions"": [], ""onDeactivationTrapEffects"": []}]},
  ""ComplexTrap"": {""$type"": ""GameObject"", ""name"": ""ComplexTrap"", ""components"": [{""$type"": ""StatsSystem"", ""defaultStatsSets"": [""HeroStats""]},
    {""$type"": ""ComplexTrapEntity"", ""id"": {""id"": ""ComplexTrap""}, ""teamId"": {""id"": ""Monsters""}, ""type"": ""Trap"", ""genericToolTipInfos"": {},
      ""visualAsset"": {""assetBundle"": ""phases"", ""assetName"": ""TrapVisual""}, ""activeVisualAsset"": {""assetBundle"": ""phases"", ""assetName"": ""FX""},
      ""dodgeDifficulty"": 12, ""disarmDifficulty"": 12, ""triggerSfxId"": {""id"": """"}, ""disarmSfxId"": {""id"": """"}, ""triggerVfxId"": {""id"": """"},
      ""baseEffects"": [], ""targetingConditions"": [], ""trapEffects"": [], ""onActivationTargetingConditions"": [{""$ref"": ""Heroes""}], ""onActivationTrapEffects"": [{""$ref"": ""Bolt""}],
      ""onDeactivationTargetingConditions"": [], ""onDeactivationTrapEffects"": []}],
    ""children"": [{""name"": ""Heroes"", ""components"": [{""$type"": ""AllHeroes""}]},
      {""name"": ""Bolt"", ""components"": [{""$type"": ""PerformAttackSpell"", ""attackSpellId"": {""id"": ""Bolt""}}]}]},
  ""TrapVisual"": {""$type"": ""GameObject"", ""name"": ""TrapVisual"", ""components"": [{""$type"": ""TrapVisualToggler"", ""pyramidRenderer"": {""$ref"": ""Pyramid""}}],
    ""children"": [{""name"": ""Pyramid"", ""components"": [{""$type"": ""MeshRenderer""}]}]},
";

        /// <summary>
        /// The fragment goes to the PhasesGame constructor, so these entities, spells and visuals
        /// are what Spawn and PlayHero can find by id.
        /// </summary>
        public WarningTrapTests() : base(Assets)
        {
        }

        [Fact]
        public void AWarningTrapSetOff_MakesTheNextRevealedTileHard()
        {
            // The played hero starts next to the trap's square, one step away.
            BaseHero hero = PlayHero(new SquareId(0, 0));
            var trap = Spawn<WarningSpellTrapEntity>("WarningTrap", new SquareId(1, 0));
            // AddVisual returns a routine; Run plays it to its end before the move starts.
            Run(trap.AddVisual());
            // Collects every TileCreated that the board raises from here on, so the tile drawn
            // later can be read back.
            var created = new List<TileCreated>();
            board.OnTileCreation += tiles => created.Add(tiles);

            // As each step of a move enters its square. This seed rolls 5 against the trap's 12.
            UnityEngine.Random.InitState(1);
            // MoveEntityToSquare returns a delegate whose call yields the move's routine; Run
            // plays that routine to its end, so the trap has been entered and its roll resolved by
            // the next line.
            Run(board.MoveEntityToSquare(new SquareId(0, 0), new SquareId(1, 0), hero)());
            // Trigerrer holding the hero shows that the failed roll set the trap off on this
            // entry.
            Assert.Same(hero, trap.Trigerrer);

            // As the exploration phase draws a tile beside the hero.
            board.DrawTile(new SquareId(1, 0), EDirection.Bottom);
            // created[0] is the first tile raised since the subscription, the one DrawTile just
            // made.
            Assert.Equal("Crypt", created[0].Id.ToString());
            Assert.Equal(ETileDifficulty.Hard, created[0].Difficulty);
        }

        /// <summary>
        /// Here the trap's effect lands on a hero away from the trap, not only on the one who
        /// walked in.
        /// </summary>
        [Fact]
        public void AComplexTrapSetOff_ItsActivationHitsTheTargetsItsConditionsPick()
        {
            // This hero stands on (3,3), far from the trap, so only a condition that picks all
            // heroes can reach it.
            BaseHero other = Spawn<BaseHero>("ArtusCimber", new SquareId(3, 3));
            BaseHero hero = PlayHero(new SquareId(0, 0), other);
            var trap = Spawn<ComplexTrapEntity>("ComplexTrap", new SquareId(1, 0));
            Run(trap.AddVisual());

            // This seed rolls 5 against the trap's 12; its activation bolts every hero.
            UnityEngine.Random.InitState(1);
            // The same seed as the warning test, so the same failed roll.
            Run(board.MoveEntityToSquare(new SquareId(0, 0), new SquareId(1, 0), hero)());
            Assert.Same(hero, trap.Trigerrer);
            // Both heroes end at 8, so the bolt reached the distant hero as well as the one who
            // set the trap off.
            Assert.Equal(8, hero.GetStat(EStat.HitPoints));
            Assert.Equal(8, other.GetStat(EStat.HitPoints));
        }
    }
}

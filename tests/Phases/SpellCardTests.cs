/*
 * A Shaman of 4 hit points whose CastRandomSpellWhenKilled lists only Hex, a card that targets all
 * heroes and performs the Bolt attack spell. The test kills the Shaman with exactly 4 damage,
 * finds that nothing has been cast yet, and only after running ActivatePendingSpells sees Hex cast
 * once and the hero's hit points fall by Bolt's 2.
 */
using Core.DataTypes;
using Core.Enum;
using Modules.Character;
using Xunit;

namespace Tests.Phases
{
    /// <summary>
    /// A monster that casts a spell card when killed, which no shipped monster does: its death
    /// leaves the card pending until the phases module plays the pending spells. A monster's turn
    /// casting its spell card is QuestPlayTests'.
    /// </summary>
    public class SpellCardTests : PhasesGame
    {
        /// <summary>
        /// The subclass's half of the bundle: the entity database maps ArtusCimber, Common's Fake
        /// and the Shaman to bundle members. The Shaman can cast when dead, gives no experience or
        /// gold, and has no behaviours, so only its death spell can act.
        /// </summary>
        private const string Assets = @"
  ""Entities"": {""$type"": ""EntityDatabase"", ""database"": [
    {""id"": {""id"": ""ArtusCimber""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""ArtusCimber""}},
    {""id"": {""id"": ""EncounterFakeEntity""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Fake""}},
    {""id"": {""id"": ""Shaman""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Shaman""}}]},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": {""$type"": ""ItemDatabase"", ""items"": []},
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""SpellCards"": {""$type"": ""SpellCardDatabase"", ""database"": [
    {""id"": {""id"": ""Hex""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Hex""}}]},
  ""Hex"": {""$type"": ""GameObject"", ""name"": ""Hex"", ""components"": [
    {""$type"": ""BaseSpellCard"", ""id"": {""id"": ""Hex""}, ""spellName"": ""Spells/Hex"", ""baseEffects"": [], ""targetingConditions"": [{""$ref"": ""Heroes""}], ""spellEffects"": [{""$ref"": ""Bolt""}]}],
    ""children"": [{""name"": ""Heroes"", ""components"": [{""$type"": ""AllHeroes""}]},
      {""name"": ""Bolt"", ""components"": [{""$type"": ""PerformAttackSpell"", ""attackSpellId"": {""id"": ""Bolt""}}]}]},
  ""AttackSpells"": {""$type"": ""AttackSpellDatabase"", ""database"": [
    {""id"": {""id"": ""Bolt""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Bolt""}}]},
  ""ShamanStats"": {""$type"": ""DefaultStatsSet"", ""stats"": [
    {""stat"": ""HitPoints"", ""value"": 4, ""min"": 0, ""max"": 4}, {""stat"": ""DamageMultiplier"", ""value"": 100, ""min"": 0, ""max"": 1000}]},
  ""Shaman"": {""$type"": ""GameObject"", ""name"": ""Shaman"", ""components"": [{""$type"": ""StatsSystem"", ""defaultStatsSets"": [""ShamanStats""]},
    {""$type"": ""BaseMonster"", ""id"": {""id"": ""Shaman""}, ""teamId"": {""id"": ""Monsters""}, ""type"": ""Monster"", ""occupySquare"": true, ""canCastWhenDead"": true,
      ""genericToolTipInfos"": {}, ""killReward"": {""exp"": 0, ""gold"": 0},
      ""preBehaviours"": [], ""behaviours"": [], ""postBehaviours"": []},
    {""$type"": ""CastRandomSpellWhenKilled"", ""spells"": [{""id"": ""Hex""}], ""floatingTextLoc"": ""Spells/Ward"", ""vfxId"": {""id"": ""FX_Border""}}]},
";

        /// <summary>
        /// Hands the assets to PhasesGame, which builds the whole game before the test runs.
        /// </summary>
        public SpellCardTests() : base(Assets)
        {
        }

        [Fact]
        public void AMonstersDeathLeavesItsSpellCardPending_ThePhasesPlayItFromTheDeadMonster()
        {
            BaseHero hero = PlayHero(new SquareId(0, 0));
            BaseMonster shaman = Spawn<BaseMonster>("Shaman", new SquareId(3, 3));
            var cast = new System.Collections.Generic.List<string>();
            // Subscribed before the kill, so any card cast during the death itself would be
            // recorded.
            phases.OnSpellCardCast += (pending, card) => cast.Add(card.SpellName);

            // 4 damage equals the Shaman's full 4 hit points, enough to kill it in one blow.
            shaman.ReceiveDamage(4, new DiceRoller.DiceRollResult(10, EHitResult.Hit), hero, EAttackTags.Melee);
            Assert.True(shaman.IsDead());
            // The death alone casts nothing; the card only waits.
            Assert.Empty(cast);
            // Run plays the pending spells to their end before the asserts.
            Run(phases.ActivatePendingSpells());

            Assert.Equal(new[] { "Spells/Hex" }, cast);
            // Bolt's 2 damage from the hero's full hit points leaves 8.
            Assert.Equal(8, hero.GetStat(EStat.HitPoints));
        }
    }
}

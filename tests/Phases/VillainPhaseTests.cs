using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Xunit;

namespace Tests.Phases
{
    /// <summary>
    /// A monster's turn in the villain phase: the first of its conditional behaviours whose
    /// conditions hold is played on the targets they found, and the turn's end is raised whether
    /// it played or skipped.
    /// </summary>
    public class VillainPhaseTests : PhasesGame
    {
        private const string Assets = @"
  ""Entities"": {""$type"": ""EntityDatabase"", ""database"": [
    {""id"": {""id"": ""ArtusCimber""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""ArtusCimber""}},
    {""id"": {""id"": ""Goblin""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Goblin""}}]},
  ""SpellCards"": {""$type"": ""SpellCardDatabase"", ""database"": []},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": {""$type"": ""ItemDatabase"", ""items"": []},
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""AttackSpells"": {""$type"": ""AttackSpellDatabase"", ""database"": [
    {""id"": {""id"": ""Claw""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Claw""}},
    {""id"": {""id"": ""Spear""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Spear""}}]},
  ""Claw"": {""$type"": ""GameObject"", ""name"": ""Claw"",
    ""components"": [{""$type"": ""AttackSpell"", ""id"": {""id"": ""Claw""}, ""autoHit"": true, ""targetValidation"": [], ""baseEffects"": [], ""missEffects"": [],
      ""hitEffects"": [{""$ref"": ""Damage""}], ""critEffects"": [{""$ref"": ""Damage""}]}],
    ""children"": [{""name"": ""Damage"", ""components"": [{""$type"": ""ApplyDamage"", ""entity"": ""Target"", ""damage"": 2}]}]},
  ""Spear"": {""$type"": ""GameObject"", ""name"": ""Spear"",
    ""components"": [{""$type"": ""AttackSpell"", ""id"": {""id"": ""Spear""}, ""autoHit"": true, ""targetValidation"": [], ""baseEffects"": [], ""missEffects"": [],
      ""hitEffects"": [{""$ref"": ""Damage""}], ""critEffects"": [{""$ref"": ""Damage""}]}],
    ""children"": [{""name"": ""Damage"", ""components"": [{""$type"": ""ApplyDamage"", ""entity"": ""Target"", ""damage"": 1}]}]},
  ""GoblinStats"": {""$type"": ""DefaultStatsSet"", ""stats"": [
    {""stat"": ""HitPoints"", ""value"": 4, ""min"": 0, ""max"": 4}, {""stat"": ""DamageMultiplier"", ""value"": 100, ""min"": 0, ""max"": 1000}]},
  ""Goblin"": {""$type"": ""GameObject"", ""name"": ""Goblin"", ""components"": [{""$type"": ""StatsSystem"", ""defaultStatsSets"": [""GoblinStats""]},
    {""$type"": ""BaseMonster"", ""id"": {""id"": ""Goblin""}, ""teamId"": {""id"": ""Monsters""}, ""type"": ""Monster"", ""occupySquare"": true, ""blockMovement"": ""Enemy"",
      ""genericToolTipInfos"": {}, ""killReward"": {""exp"": 0, ""gold"": 0},
      ""preBehaviours"": [], ""behaviours"": [{""$ref"": ""Melee""}, {""$ref"": ""Throw""}], ""postBehaviours"": []}],
    ""children"": [
      {""name"": ""Melee"", ""components"": [{""$type"": ""IsTargetAdjacent""}, {""$type"": ""PerformAttackSpell"", ""attackSpellId"": {""id"": ""Claw""}},
        {""$type"": ""ConditionalBehaviour"", ""conditions"": [{""$ref"": ""Melee""}], ""behaviours"": [{""$ref"": ""Melee""}]}]},
      {""name"": ""Throw"", ""components"": [{""$type"": ""AllHeroes""}, {""$type"": ""PerformAttackSpell"", ""attackSpellId"": {""id"": ""Spear""}},
        {""$type"": ""ConditionalBehaviour"", ""conditions"": [{""$ref"": ""Throw""}], ""behaviours"": [{""$ref"": ""Throw""}]}]}]},
";

        public VillainPhaseTests() : base(Assets)
        {
        }

        [Fact]
        public void AMonsterPlaysItsFirstBehaviourWhoseConditionsHold_ASkippedTurnStillEnds()
        {
            BaseHero hero = PlayHero(new SquareId(0, 0));
            BaseMonster goblin = Spawn<BaseMonster>("Goblin", new SquareId(3, 0));
            var turns = new List<IEntity>();
            goblin.MonsterTurnOver += monster => turns.Add(monster);

            // Out of reach, it throws its spear.
            Run(goblin.StartActionPhase());
            Assert.Equal(9, hero.GetStat(EStat.HitPoints));

            goblin.Position = board.GetPositionFromSquareId(new SquareId(1, 0));
            System.Func<IEnumerator> entered = board.MoveEntityToSquare(new SquareId(3, 0), new SquareId(1, 0), goblin);
            if (entered != null)
                Run(entered());
            Run(goblin.StartActionPhase());
            Assert.Equal(7, hero.GetStat(EStat.HitPoints));

            Run(goblin.StartActionPhase(true));
            Assert.Equal(7, hero.GetStat(EStat.HitPoints));
            Assert.Equal(new IEntity[] { goblin, goblin, goblin }, turns);
        }
    }
}

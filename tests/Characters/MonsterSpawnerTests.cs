using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Modules.Quest;
using Modules.Spawning;
using UnityEngine;
using Util.Weight;
using Xunit;

namespace Tests.Characters
{
    /// <summary>
    /// The spawner as GamePhasesModule builds it: a weight system over the adventure's monsters, with
    /// the adventure's draw rule (an Orc forced on the first draw, once) and its spawning ruleset.
    /// </summary>
    public class MonsterSpawnerTests : TestGame
    {
        private const string Adventure = @"{""$type"": ""GameObject"", ""name"": ""Adventure"",
  ""components"": [
    {""$type"": ""MonsterSpawnRulePerDifficulty"", ""difficulty"": ""Normal"", ""affectedId"": {""id"": ""Orc""},
     ""initialPercent"": 100, ""drawNeeded"": 0, ""stopAtTargetCount"": 1},
    {""$type"": ""SpawningRuleset""}]}";

        private readonly WeightSystem<EntityId> weights;
        private readonly MonsterSpawner spawner;

        public MonsterSpawnerTests()
        {
            WriteResource("Adventure", Adventure);

            GameObject adventure = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Adventure"));
            weights = new WeightSystem<EntityId>(1f, 0f, false);
            // The Orc has no weight: only the rule can draw it.
            weights.Init(new[]
            {
                new WeightSystem<EntityId>.WeightData(new EntityId("Goblin"), 1f),
                new WeightSystem<EntityId>.WeightData(new EntityId("Orc"), 0f)
            }, adventure.GetComponents<RulePerDifficulty>().OfType<IDrawRule<EntityId>>().ToList());
            spawner = new MonsterSpawner(adventure.GetComponent<SpawningRuleset>(), weights.Clone());
        }

        [Fact]
        public void DrawsByWeight_AfterTheRuleForcedItsMonster()
        {
            List<EntityId> monsters = spawner.GetMonstersToSpawn(3);

            Assert.Equal(new[] { "Orc", "Goblin", "Goblin" }, monsters.Select(m => m.ToString()));
        }

        [Fact]
        public void AnExcludedMonsterIsDrawnAgain()
        {
            List<EntityId> monsters = spawner.GetMonstersToSpawn(2, new List<EntityId> { new EntityId("Orc") });

            Assert.Equal(new[] { "Goblin", "Goblin" }, monsters.Select(m => m.ToString()));
        }

        [Fact]
        public void TheSpawnersDrawsLeaveTheSystemItWasClonedFromAsItWas()
        {
            spawner.GetMonstersToSpawn(3);
            // The rule's one forced Orc is still to come in the system the spawner was cloned from.
            Assert.Equal("Orc", weights.DrawElement().ToString());

            // A draw that empties the Goblin's weight, then a clone that empties the Orc's: the
            // original still holds the Orc's weight alone.
            var original = new WeightSystem<EntityId>(0f, -1f, false);
            original.Init(new[]
            {
                new WeightSystem<EntityId>.WeightData(new EntityId("Goblin"), 1f),
                new WeightSystem<EntityId>.WeightData(new EntityId("Orc"), 1f)
            });
            original.DrawElement(true, new EntityId("Goblin"));
            original.Clone().DrawElement(true, new EntityId("Orc"));
            UnityEngine.Random.InitState(1);
            Assert.Equal("Orc", original.DrawElement().ToString());
        }
    }
}

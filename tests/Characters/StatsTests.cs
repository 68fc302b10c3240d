/*
 * Writes a Knight prefab and its stats set as resources, loads and instantiates the prefab, then
 * drives its IStatsSystem through modifiers and value changes and reads the numbers back. xUnit
 * builds a new instance per test, so each test starts from the set's 20 hit points and 12 armor
 * class, with no modifier or clamped value left over from another test.
 */
using Core.DataTypes;
using Core.Enum;
using Modules.AlbeTiaStats;
using UnityEngine;
using Xunit;

namespace Tests.Characters
{
    /// <summary>
    /// A character prefab's StatsSystem, built from its DefaultStatsSet asset: modifiers applied and
    /// removed change the stat, and listeners hear of it.
    /// </summary>
    public class StatsTests : TestGame
    {
        private const string Prefab = @"{""$type"": ""GameObject"", ""name"": ""Knight"",
  ""components"": [{""$type"": ""StatsSystem"", ""defaultStatsSets"": [""KnightStats""]}]}";

        private const string Set = @"{""$type"": ""DefaultStatsSet"", ""stats"": [
  {""stat"": ""HitPoints"", ""value"": 20, ""min"": 0, ""max"": 20},
  {""stat"": ""ArmorClass"", ""value"": 12, ""min"": 0, ""max"": 30}]}";

        private readonly IStatsSystem stats;

        public StatsTests()
        {
            // Both resources must exist before the load, and the prefab names the set as
            // KnightStats.
            WriteResource("Knight", Prefab);
            WriteResource("KnightStats", Set);

            GameObject knight = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Knight"));
            stats = knight.GetComponent<IStatsSystem>();
            stats.Init();
        }

        /// <summary>
        /// Builds a StatModifier keyed by a GenericId, with the fourth constructor argument always
        /// false.
        /// </summary>
        private static StatModifier Modifier(string id, float value, bool stackable, StatModifier.EModifierType type, StatModifier.EModifierTarget target)
        {
            return new StatModifier(new GenericId(id), value, stackable, false, type, target);
        }

        [Fact]
        public void ModifierAppliedAndRemoved_ChangesTheStat()
        {
            int heardMax = 0;
            // The listener keeps only the last max it hears, so the later asserts show that both
            // the raise and the fall were announced.
            stats.RegisterStatModifiedEvent(EStat.HitPoints, (current, min, max) => heardMax = max);

            // Flat on Value: 12 + 2 = 14 armor class.
            StatModifierId armor = stats.AddModifier(EStat.ArmorClass, Modifier("Shield", 2, true, StatModifier.EModifierType.Flat, StatModifier.EModifierTarget.Value));
            // Multiplier on Max: 20 × 1.5 = 30, while the current value stays 20.
            StatModifierId heroism = stats.AddModifier(EStat.HitPoints, Modifier("Heroism", 1.5f, true, StatModifier.EModifierType.Multiplier, StatModifier.EModifierTarget.Max));

            Assert.Equal(14, stats.GetStatValue(EStat.ArmorClass));
            Assert.Equal(30, stats.GetStatInfo(EStat.HitPoints).max);
            Assert.Equal(20, stats.GetStatValue(EStat.HitPoints));
            Assert.Equal(30, heardMax);

            stats.RemoveModifier(armor);
            stats.RemoveModifier(heroism);

            Assert.Equal(12, stats.GetStatValue(EStat.ArmorClass));
            Assert.Equal(20, stats.GetStatInfo(EStat.HitPoints).max);
            Assert.Equal(20, heardMax);
        }

        [Fact]
        public void ValueIsHeldWithinBounds_AndANonStackableModifierCountsOncePerId()
        {
            // 20 − 25 = −5 is held at the min, 0.
            stats.AddToStatValue(EStat.HitPoints, -25);
            Assert.Equal(0, stats.GetStatValue(EStat.HitPoints));

            stats.AddModifier(EStat.ArmorClass, Modifier("Ring", 1, false, StatModifier.EModifierType.Flat, StatModifier.EModifierTarget.Value));
            // Same id and not stackable, so the second adds nothing: 12 + 1 = 13, not 14.
            StatModifierId second = stats.AddModifier(EStat.ArmorClass, Modifier("Ring", 1, false, StatModifier.EModifierType.Flat, StatModifier.EModifierTarget.Value));
            Assert.Equal(13, stats.GetStatValue(EStat.ArmorClass));

            // Removing the second id still leaves 13, so one Ring point stays in force.
            stats.RemoveModifier(second);
            Assert.Equal(13, stats.GetStatValue(EStat.ArmorClass));
        }
    }
}

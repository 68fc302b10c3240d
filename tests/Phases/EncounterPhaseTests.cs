/*
 * Adds an encounter module to the PhasesGame setup with one Collapse encounter and an Ambush event
 * that names it. The Ambush prefab is loaded and activated, and then GamePhasesModule's private
 * pre-villain routine is invoked by reflection, as the villain phase would run it. The hero's hit
 * points show each time the encounter played: 3 lost per run while the ambush is active, none once
 * it is disposed.
 */
using System.Collections;
using System.Reflection;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.Encounter;
using Modules.GamePhases;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using Xunit;

namespace Tests.Phases
{
    /// <summary>
    /// A quest's ambush event plays its encounter before each villain phase until disposed, which no
    /// play shows: Quest 6's ambush, from its chest objective, is LaterQuestTests'. The encounter a
    /// villain phase draws is VillainPhaseTests'.
    /// </summary>
    public class EncounterPhaseTests : PhasesGame
    {
        /// <summary>
        /// A fragment of bundle entries that the base class wraps with its own. Dungeon is the
        /// encounter module's fake entity, with 1 hit point and a DamageMultiplier of 100. Collapse
        /// targets the active hero and casts Rubble, which always hits. Rubble's hit and crit
        /// effects both apply 3 damage, so a crit costs no more than a hit.
        /// </summary>
        private const string Assets = @"
  ""Entities"": {""$type"": ""EntityDatabase"", ""database"": [
    {""id"": {""id"": ""ArtusCimber""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""ArtusCimber""}},
    {""id"": {""id"": ""EncounterFakeEntity""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Fake""}},
    {""id"": {""id"": ""Dungeon""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Dungeon""}}]},
  ""SpellCards"": {""$type"": ""SpellCardDatabase"", ""database"": []},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": {""$type"": ""ItemDatabase"", ""items"": []},
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""DungeonStats"": {""$type"": ""DefaultStatsSet"", ""stats"": [
    {""stat"": ""HitPoints"", ""value"": 1, ""min"": 0, ""max"": 1}, {""stat"": ""DamageMultiplier"", ""value"": 100, ""min"": 0, ""max"": 1000}]},
  ""Dungeon"": {""$type"": ""GameObject"", ""name"": ""Dungeon"", ""components"": [{""$type"": ""StatsSystem"", ""defaultStatsSets"": [""DungeonStats""]},
    {""$type"": ""BaseMonster"", ""id"": {""id"": ""Dungeon""}, ""teamId"": {""id"": ""Monsters""}, ""type"": ""Monster"", ""genericToolTipInfos"": {}, ""killReward"": {""exp"": 0, ""gold"": 0}}]},
  ""EncounterModuleConfig"": {""$type"": ""EncounterModuleConfig"", ""encounterDatabase"": {""assetBundle"": ""phases"", ""assetName"": ""Encounters""}, ""fakeEntity"": {""id"": ""Dungeon""}},
  ""Encounters"": {""$type"": ""EncounterDatabase"", ""encounters"": [{""id"": {""id"": ""Collapse""}, ""path"": {""assetBundle"": ""phases"", ""assetName"": ""Collapse""}}]},
  ""Collapse"": {""$type"": ""GameObject"", ""name"": ""Collapse"", ""components"": [
    {""$type"": ""BaseEncounter"", ""encounterName"": ""Encounters/Collapse"", ""baseEffects"": [], ""targetingConditions"": [{""$ref"": ""Hero""}], ""encounterEffects"": [{""$ref"": ""Rubble""}]}],
    ""children"": [{""name"": ""Hero"", ""components"": [{""$type"": ""ActiveHero""}]},
      {""name"": ""Rubble"", ""components"": [{""$type"": ""PerformAttackSpell"", ""attackSpellId"": {""id"": ""Rubble""}}]}]},
  ""Ambush"": {""$type"": ""GameObject"", ""name"": ""Ambush"", ""components"": [{""$type"": ""AmbushSpecialEvent"", ""encounterId"": {""id"": ""Collapse""}}]},
  ""AttackSpells"": {""$type"": ""AttackSpellDatabase"", ""database"": [
    {""id"": {""id"": ""Rubble""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Rubble""}}]},
  ""Rubble"": {""$type"": ""GameObject"", ""name"": ""Rubble"",
    ""components"": [{""$type"": ""AttackSpell"", ""id"": {""id"": ""Rubble""}, ""autoHit"": true, ""targetValidation"": [], ""baseEffects"": [], ""missEffects"": [],
      ""hitEffects"": [{""$ref"": ""Damage""}], ""critEffects"": [{""$ref"": ""Damage""}]}],
    ""children"": [{""name"": ""Damage"", ""components"": [{""$type"": ""ApplyDamage"", ""entity"": ""Target"", ""damage"": 3}]}]},
";

        private readonly IEncounterModule encounters;

        public EncounterPhaseTests() : base(Assets)
        {
            // Add returns the module it registers, which is kept for the SetupEncounters call.
            encounters = Add<IEncounterModule>(new EncounterModule(Asset("EncounterModuleConfig")));
        }

        [Fact]
        public void AnActivatedAmbushPlaysItsEncounterBeforeEachVillainPhase_UntilDisposed()
        {
            // The hero the Collapse encounter targets; the assertions below show it starts at 10
            // hit points.
            BaseHero hero = PlayHero(new SquareId(0, 0));
            // Loads the encounter database for the session's adventure and difficulty, which the
            // ambush needs before it can play Collapse.
            Run(encounters.SetupEncounters(Adventure, GameEngine.Module<IGameSessionModule>().Difficulty));
            IAssetRequest<GameObject> asset = GameEngine.AssetBundleModule.GetAsset<GameObject>(Asset("Ambush"));
            // Runs the request to completion so that asset.Asset is set before Instantiate reads
            // it.
            Run(asset);
            var ambush = Object.Instantiate(asset.Asset).GetComponent<AmbushSpecialEvent>();
            // What the villain phase runs before its monster list is built.
            MethodInfo preVillainPhase = typeof(GamePhasesModule).GetMethod("PreVilainPhaseRoutine", BindingFlags.NonPublic | BindingFlags.Instance);

            // As an objective's completion activates it.
            ambush.ActivateEvent();
            // Invoke passes no arguments and returns the routine's IEnumerator, which Run drives
            // to its end; phases is the module the base class built.
            Run((IEnumerator)preVillainPhase.Invoke(phases, null));
            // Rubble's 3 damage takes the hero from 10 to 7.
            Assert.Equal(7, hero.GetStat(EStat.HitPoints));
            Run((IEnumerator)preVillainPhase.Invoke(phases, null));
            // Still active, the ambush plays again: 7 - 3 = 4.
            Assert.Equal(4, hero.GetStat(EStat.HitPoints));

            ambush.Dispose();
            // Disposed, the ambush no longer plays, so the hero stays at 4.
            Run((IEnumerator)preVillainPhase.Invoke(phases, null));
            Assert.Equal(4, hero.GetStat(EStat.HitPoints));
        }
    }
}

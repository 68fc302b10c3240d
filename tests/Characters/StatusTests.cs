/*
 * Loads a Knight entity from a locally written "statuses" bundle, wraps it in a StatusSystem, and
 * drives that system's AddStatus, OnOwnerActivation and OnOwnerDeactivation coroutines to
 * completion with Run. Every OnStatusModified raise is logged, so each test can check the
 * remaining durations and the order of add and remove notices.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.AlbeTiaStatus;
using Modules.Database;
using Modules.Entity;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using Xunit;

namespace Tests.Characters
{
    /// <summary>
    /// An entity's StatusSystem, as BaseCharacter drives it (ReceiveStatus adds, each activation and
    /// end of turn is passed on), with the status prefabs loaded through the real DatabasesHolder.
    /// </summary>
    public class StatusTests : TestGame
    {
        /// <summary>
        /// Slowed lasts 2 deactivations and refreshes when received again. Guarded lasts 5, but its
        /// ConsumeStack activation effect can end it sooner. The holder config also needs
        /// attack-spell, quest and spell-card databases, so those are given empty. Its fakeEntity
        /// id resolves through Entities to the Knight prefab.
        /// </summary>
        private const string Bundle = @"{""$bundle"": {
  ""DatabasesHolderConfig"": {""$type"": ""DatabasesHolderConfig"",
    ""attackSpellDatabase"": {""assetBundle"": ""statuses"", ""assetName"": ""AttackSpells""},
    ""statusDatabase"": {""assetBundle"": ""statuses"", ""assetName"": ""Statuses""},
    ""questDatabase"": {""assetBundle"": ""statuses"", ""assetName"": ""Quests""},
    ""spellCardDatabase"": {""assetBundle"": ""statuses"", ""assetName"": ""SpellCards""}, ""fakeEntity"": {""id"": ""EncounterFakeEntity""}},
  ""EntityModuleConfig"": {""$type"": ""EntityModuleConfig"", ""monsterConfigs"": [], ""heroConfigs"": [],
    ""entityDatabase"": {""assetBundle"": ""statuses"", ""assetName"": ""Entities""}},
  ""Entities"": {""$type"": ""EntityDatabase"", ""database"": [
    {""id"": {""id"": ""EncounterFakeEntity""}, ""assetPath"": {""assetBundle"": ""statuses"", ""assetName"": ""Knight""}}]},
  ""AttackSpells"": {""$type"": ""AttackSpellDatabase"", ""database"": []},
  ""Quests"": {""$type"": ""QuestDatabase"", ""database"": []},
  ""SpellCards"": {""$type"": ""SpellCardDatabase"", ""database"": []},
  ""Statuses"": {""$type"": ""StatusDatabase"", ""database"": [
    {""statusDataId"": {""id"": ""Slowed""}, ""assetPath"": {""assetBundle"": ""statuses"", ""assetName"": ""Slowed""}},
    {""statusDataId"": {""id"": ""Guarded""}, ""assetPath"": {""assetBundle"": ""statuses"", ""assetName"": ""Guarded""}}]},
  ""Slowed"": {""$type"": ""GameObject"", ""name"": ""Slowed"", ""components"": [
    {""$type"": ""StatusData"", ""id"": {""id"": ""Slowed""}, ""duration"": 2, ""conflictResolution"": ""Refresh""},
    {""$type"": ""CompositeStatus""}]},
  ""Guarded"": {""$type"": ""GameObject"", ""name"": ""Guarded"", ""components"": [
    {""$type"": ""StatusData"", ""id"": {""id"": ""Guarded""}, ""duration"": 5},
    {""$type"": ""CompositeStatus""},
    {""$type"": ""OnActivationStatusEffect"", ""effect"": ""ConsumeStack""}]},
  ""Knight"": {""$type"": ""GameObject"", ""name"": ""Knight"", ""components"": [{""$type"": ""BaseEntity"", ""genericToolTipInfos"": {}}]}
}}";

        private readonly StatusSystem status;
        /// <summary>
        /// Holds one entry per OnStatusModified raise, in order: the raise's first argument.
        /// </summary>
        private readonly List<bool> modifications = new List<bool>();

        public StatusTests() : base("statuses")
        {
            // The bundle's file has to exist before the engine starts and before any module reads
            // its configs from it.
            WriteLocalCopy(Bundle);
            StartEngine();
            Add<IEntityModule>(new EntityModule(Asset("EntityModuleConfig")));
            // The databases holder is added after the entity module because its fakeEntity id is
            // looked up in the entity database.
            Add<IDatabasesHolder>(new DatabasesHolder(Asset("DatabasesHolderConfig")));

            IAssetRequest<GameObject> knight = GameEngine.AssetBundleModule.GetAsset<GameObject>(Asset("Knight"));
            // Fails the constructor unless the Knight request completes within the engine loop's
            // limit of 10.
            Assert.True(EngineLoop.RunUntil(() => knight.Complete, 10));
            BaseEntity owner = UnityEngine.Object.Instantiate(knight.Asset).GetComponent<BaseEntity>();
            status = new StatusSystem(owner);
            // Subscribed after construction, so only the tests' own calls are recorded.
            status.OnStatusModified += (added, info) => modifications.Add(added);
        }

        [Fact]
        public void DurationRunsOutOverTheOwnersTurns_AReceivedAgainStatusIsRefreshed()
        {
            var slowed = new StatusDataId("Slowed");
            Run(status.AddStatus(slowed, null));
            // One deactivation takes Slowed's duration from 2 to 1.
            Run(status.OnOwnerDeactivation());
            Assert.Equal(1, status.GetStatusRemainingDuration(slowed));

            // With Refresh, receiving Slowed again resets it to its full 2 rather than adding 2 to
            // the 1 left or making a second instance.
            Run(status.AddStatus(slowed, null));
            Assert.Equal(2, status.GetStatusRemainingDuration(slowed));
            // The refresh raises no OnStatusModified, which is why the log below holds a single
            // true.
            Assert.Single(status.GetCurrentStatus());

            Run(status.OnOwnerDeactivation());
            Assert.True(status.HasStatus(slowed));
            // The second deactivation brings the duration from 1 to 0, which removes the status.
            Run(status.OnOwnerDeactivation());

            Assert.False(status.HasStatus(slowed));
            Assert.Equal(new[] { true, false }, modifications);
        }

        [Fact]
        public void AnEffectSpendingTheLastStackRemovesTheStatus()
        {
            var guarded = new StatusDataId("Guarded");
            Run(status.AddStatus(guarded, null));
            Assert.True(status.HasStatus(guarded));

            // The first owner activation runs ConsumeStack on the single stack, removing Guarded
            // while 5 turns of its duration remain.
            Run(status.OnOwnerActivation());

            Assert.False(status.HasStatus(guarded));
            Assert.Equal(new[] { true, false }, modifications);
        }
    }
}

/*
 * Loads its config and an encounter database at start-up and indexes encounter ids to asset paths.
 * SetupEncounters must run before any draw. It builds a weighted random system from the first
 * probability table matching the difficulty, adds draw rules chosen by the session's difficulty,
 * and fetches a shared fake entity. Draw and direct requests move that entity to the hero's
 * position and wrap the encounter's path in a request. DisposeEncounters releases the entity, so
 * setup must run again before the next draw.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.Database;
using Modules.Encounter;
using Modules.Quest;
using Util.Weight;

namespace Modules.Encounter
{
    using Torrotor.Framework.AssetBundle;

    public class EncounterModule : BaseModule, IEncounterModule
    {
        private EncounterModuleConfig config;
        private EncounterDatabase database;

        private IAssetRequest<EncounterModuleConfig> configRequest;
        private IAssetRequest<EncounterDatabase> databaseRequest;

        private Dictionary<EncounterId, AssetPath> encounters;
        private WeightSystem<EncounterId> randomEncounterSystem;
        private IEntity fakeEntity;

        public EncounterModule(AssetPath moduleConfigPath) : base(moduleConfigPath) { }

        protected override IEnumerator Initialize_Internal()
        {
            this.configRequest = AssetBundleModule.GetAsset<EncounterModuleConfig>(moduleConfigPath);
            yield return configRequest;
            this.config = configRequest.Asset;

            this.databaseRequest = AssetBundleModule.GetAsset<EncounterDatabase>(config.EncounterDatabase);
            yield return databaseRequest;
            this.database = databaseRequest.Asset;

            // ToDictionary throws ArgumentException if two encounters share an id.
            this.encounters = database.Encounters.ToDictionary(e => e.Id, e => e.Path);
        }

        public IEnumerator SetupEncounters(AdventureSetup setup, EDifficulty difficulty)
        {
            randomEncounterSystem = new WeightSystem<EncounterId>(config.EncounterWeightRefreshRate, config.OnEncounterDrawRate);

            // First throws InvalidOperationException when no table's difficulty flags include the
            // given difficulty.
            var table = setup.EncounterProbabilityTable.EncountersTables.First(t => t.Difficulty.Has(difficulty));

            var weightData = new List<WeightSystem<EncounterId>.WeightData>();
            foreach (var encounterWeight in table.EncountersProbability)
            {
                // Each occurrence adds its own entry with the same probability; OccurenceCount 3
                // at 0.2 adds three entries of 0.2, and a count of 0 leaves the encounter out.
                for (int i = 0; i < encounterWeight.OccurenceCount; i++)
                {
                    weightData.Add(new WeightSystem<EncounterId>.WeightData(encounterWeight.Id, encounterWeight.DrawProbability));
                }
            }

            var gameSession = GameEngine.Module<IGameSessionModule>();
            // Rules are picked using the session module's difficulty, not the difficulty argument.
            var rulesByDifficulty = setup.GetRuleByDifficulty(gameSession.Difficulty);
            // OfType keeps only rules that implement IDrawRule for encounter ids; any other rule
            // is dropped.
            var weightRules = rulesByDifficulty.OfType<Util.Weight.IDrawRule<EncounterId>>().ToList();

            randomEncounterSystem.Init(weightData.ToArray(), weightRules);

            var request = GameEngine.Module<IEntityModule>().GetEntityRequest(config.FakeEntity);
            yield return request;
            fakeEntity = request.entity;
        }

        public IEncounterRequest DrawEncounter(BaseHero currentHero)
        {
            var encounterId = randomEncounterSystem.DrawElement();

            // The shared fake entity is moved onto the hero before the request is built around it.
            fakeEntity.Position = currentHero.Position;

            // Throws KeyNotFoundException if the drawn id is missing from the database dictionary.
            return new EncounterRequest(encounters[encounterId], fakeEntity);
        }

        public IEncounterRequest GetEncounterRequest(EncounterId encounterId, BaseHero currentHero)
        {
            fakeEntity.Position = currentHero.Position;

            // Scans the database rather than using the dictionary, and First throws
            // InvalidOperationException if no entry matches.
            var entry = database.Encounters.First(x => x.Id == encounterId);
            return new EncounterRequest(entry.Path, fakeEntity);
        }

        public void DisposeEncounters()
        {
            randomEncounterSystem = null;
            // After this, DrawEncounter and GetEncounterRequest fail on the null entity until
            // SetupEncounters runs again.
            fakeEntity.Dispose();
            fakeEntity = null;
        }

        public override void Dispose()
        {
            this.config = null;
            this.database = null;

            // Both asset requests made during initialization are unloaded.
            configRequest.Unload();
            databaseRequest.Unload();
        }
    }
}

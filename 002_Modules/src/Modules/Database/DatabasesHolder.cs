/*
 * Loads a configuration asset and then, one after another, four lookup databases whose asset paths
 * come from that configuration. It ends by fetching a shared fake entity. Each asset request is
 * registered with the base module through AddManagedRequest before it is awaited. The public
 * methods turn an id, or a string wrapped into an id, into an asset path through the matching
 * database and return a typed request for that path. Spell card requests use the shared fake
 * entity as their source when no source is given. Initialization must finish before any lookup,
 * because the databases stay null until then.
 */
using System.Collections;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Interface;
using Modules.AttackSpell;
using Modules.AlbeTiaStatus;
using Modules.Quest;
using Modules.SpellCard;
using UnityEngine;


namespace Modules.Database
{
    public class DatabasesHolder : BaseModule , IDatabasesHolder
    {
        private DatabasesHolderConfig config;
        private AttackSpellDatabase attackSpellDatabase;
        private StatusDatabase statusDatabase;
        private QuestDatabase questDatabase;
        private SpellCardDatabase spellCardDatabase;
        private IEntity fakeEntity;

        private IAssetRequest<DatabasesHolderConfig> configRequest;
        private IAssetRequest<AttackSpellDatabase> ASdatabaseRequest;
        private IAssetRequest<StatusDatabase> statusDatabaseRequest;
        private IAssetRequest<QuestDatabase> questDatabaseRequest;
        private IAssetRequest<SpellCardDatabase> spellCardDatabaseRequest;

        public DatabasesHolder(AssetPath configPath) : base(configPath) { }

        protected override IEnumerator Initialize_Internal()
        {
            // The config has to arrive first, since every later path is read from it.
            configRequest = AssetBundleModule.GetAsset<DatabasesHolderConfig>(moduleConfigPath);
            AddManagedRequest(configRequest);
            yield return configRequest;
            config = configRequest.Asset;

            ASdatabaseRequest = AssetBundleModule.GetAsset<AttackSpellDatabase>(config.AttackSpellDatabase);
            AddManagedRequest(ASdatabaseRequest);
            yield return ASdatabaseRequest;
            attackSpellDatabase = ASdatabaseRequest.Asset;

            statusDatabaseRequest = AssetBundleModule.GetAsset<StatusDatabase>(config.StatusDatabase);
            AddManagedRequest(statusDatabaseRequest);
            yield return statusDatabaseRequest;
            statusDatabase = statusDatabaseRequest.Asset;

            questDatabaseRequest = AssetBundleModule.GetAsset<QuestDatabase>(config.QuestDatabase);
            AddManagedRequest(questDatabaseRequest);
            yield return questDatabaseRequest;
            questDatabase = questDatabaseRequest.Asset;

            spellCardDatabaseRequest = AssetBundleModule.GetAsset<SpellCardDatabase>(config.SpellCardDatabase);
            AddManagedRequest(spellCardDatabaseRequest);
            yield return spellCardDatabaseRequest;
            spellCardDatabase = spellCardDatabaseRequest.Asset;

            // Kept across scene loads, as spell cards with no source are cast from it in quests.
            var fakeEntityRequest = GameEngine.Module<IEntityModule>().GetEntityRequest(config.FakeEntity);
            yield return fakeEntityRequest;
            fakeEntity = fakeEntityRequest.entity;
            Object.DontDestroyOnLoad(fakeEntity.Transform.gameObject);
        }

        public IAttackSpellRequest GetAttackSpellRequest(AttackSpellId id)
        {
            // The attack spell entry is looked up and only its asset path is passed on to the new
            // request.
            var attackspellEntry = attackSpellDatabase.GetAttackSpellEntryWithId(id);
            return new AttackSpellRequest(attackspellEntry.Path);
        }

        public IAttackSpellRequest GetAttackSpellRequest(string id)
        {
            // Wraps the raw string in an id and delegates, so both overloads resolve ids the same
            // way.
            var attackSpellId = new AttackSpellId(id);
            return GetAttackSpellRequest(attackSpellId);
        }

        public IStatusRequest GetStatusRequest(StatusDataId statusDataId, Transform container)
        {
            // Unknown ids make the status dictionary's indexer throw KeyNotFoundException, so this
            // call fails rather than returning null.
            var e = statusDatabase.GetStatusEntryWithId(statusDataId);
            // The container transform is passed through untouched to the request.
            return new StatusRequest(e.Path, container);
        }

        public IStatusRequest GetStatusRequest(string id, Transform container)
        {
            var statusDataId = new StatusDataId(id);
            return GetStatusRequest(statusDataId, container);
        }

        public IQuestRequest GetQuestRequest(QuestId id)
        {
            // Like the other lookups, this throws KeyNotFoundException for an id that is not in
            // the quest database.
            var e = questDatabase.GetQuestEntryWithId(id);
            return new QuestRequest(e.Path);
        }

        public IQuestRequest GetQuestRequest(string id)
        {
            var questId = new QuestId(id);
            return GetQuestRequest(questId);
        }

        //entityPosition
        public ISpellCardRequest GetSpellCardRequest(SpellCardWithPosition scwp)
        {
            // Throws KeyNotFoundException if the id has no spell card entry, before the fake
            // entity is moved.
            var e = spellCardDatabase.GetSpellCardEntryWithId(scwp.id);
            // Every call to this overload moves the same shared entity object, so the position
            // last set is the one every holder of that entity sees.
            fakeEntity.Position = scwp.position;
            return new SpellCardRequest(e.Path, fakeEntity);
        }

        //specific entity
        public ISpellCardRequest GetSpellCardRequest(SpellCardId id, IEntity source = null)
        {
            var e = spellCardDatabase.GetSpellCardEntryWithId(id);
            // A null source falls back to the shared fake entity, at whatever position it was last
            // given.
            if (source == null)    
                return new SpellCardRequest(e.Path, fakeEntity);
            else
                return new SpellCardRequest(e.Path, source);
        }

        public ISpellCardRequest GetSpellCardRequest(string id, IEntity source = null)
        {
            var spellCardId = new SpellCardId(id);
            return GetSpellCardRequest(spellCardId, source);
        }

        public override void Dispose()
        {
            // References are dropped before the base module disposes its managed requests.
            this.config = null;
            this.attackSpellDatabase = null;
            this.statusDatabase = null;
            this.questDatabase = null;
            this.fakeEntity = null;
            base.Dispose();
        }
    }
}

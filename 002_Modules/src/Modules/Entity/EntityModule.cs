/*
 * Loads the entity configuration and then the entity database asset, and answers lookups over
 * them: prefab requests by entity id, and hero, monster or character config entries by enum or id.
 * Initialize_Internal must finish before any lookup, since every query reads config or database.
 * Spawned entities are parented under a scene container that SetupEntityContainer creates and that
 * DisposeEntityContainer or Dispose destroys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Entity
{
    public class EntityModule : BaseModule, IEntityModule
    {
        //Private Field
        private EntityModuleConfig config;
        private EntityDatabase database;

        //Reference
        private IAssetRequest<EntityModuleConfig> configRequest;
        private IAssetRequest<EntityDatabase> databaseRequest;

        //Container
        private Transform container;

        //Constructor
        public EntityModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
        {
        }

        //Framework Methods
        protected override IEnumerator Initialize_Internal()
        {
            // Config is loaded first because the database path is read from it on the next step.
            configRequest = AssetBundleModule.GetAsset<EntityModuleConfig>(moduleConfigPath);
            yield return configRequest;
            config = configRequest.Asset;

            databaseRequest = AssetBundleModule.GetAsset<EntityDatabase>(config.EntityDatabase);
            yield return databaseRequest;
            database = databaseRequest.Asset;
        }

        public void SetupEntityContainer()
        {
            container = new GameObject("Entities").transform;
        }
        //API
        public ReadOnlyCollection<EntityEntry> GetAllEntityEntry()
        {
            // Wraps the database list in a read-only view rather than copying it, so later changes
            // to the list show through.
            return new ReadOnlyCollection<EntityEntry>(database.Database);
        }

        public IEntityRequest GetEntityRequest(EntityId id)
        {
            EntityEntry entityEntry = database.GetEntityEntryWithId(id);
            // The request only loads and instantiates when stepped, and it parents the instance
            // under container, so SetupEntityContainer should run before it completes.
            return new EntityRequest(entityEntry.Path, container);
        }
        public IEntityRequest GetEntityRequest(string id)
        {
            EntityId entityId = new EntityId(id);
            return GetEntityRequest(entityId);
        }

        public void DisposeEntityContainer()
        {
            GameObject.Destroy(container.gameObject);
        }

        public EntityId GetEntityId(EHero hero)
        {
            HeroConfigEntry entry = config.HeroConfigs.FirstOrDefault(x => x.Hero == hero);
            // Returns null when no hero config matches; with duplicate entries the first one wins.
            return entry != null ? entry.HeroId : null;
        }

        public EHero GetHeroEnum(EntityId entityId)
        {
            HeroConfigEntry entry = config.HeroConfigs.FirstOrDefault(x => x.HeroId == entityId);
            // Falls back to EHero.None when the id belongs to no hero.
            return entry != null ? entry.Hero : EHero.None;
        }

        public HeroConfigEntry GetHeroConfig(EHero hero)
        {
            return config.HeroConfigs.FirstOrDefault(x => x.Hero == hero);
        }

        public HeroConfigEntry GetHeroConfig(EntityId entityId)
        {
            return config.HeroConfigs.FirstOrDefault(x => x.HeroId == entityId);
        }

        public MonsterConfigEntry GetMonsterConfig(EMonster monster)
        {
            return config.MonsterConfigs.FirstOrDefault(x => x.Monster == monster);
        }

        public MonsterConfigEntry GetMonsterConfig(EntityId entityId)
        {
            return config.MonsterConfigs.FirstOrDefault(x => x.MonsterId == entityId);
        }

        public CharacterConfigEntry GetCharacterConfig(EntityId entityId)
        {
            // Monster configs are searched before hero configs, so an id present in both resolves
            // to the monster entry; the result is null when neither matches.
            MonsterConfigEntry monsterConfig = config.MonsterConfigs.FirstOrDefault(x => x.MonsterId == entityId);
            CharacterConfigEntry characterConfig = monsterConfig;
            if (monsterConfig == null)
            {
                HeroConfigEntry heroConfig = config.HeroConfigs.FirstOrDefault(x => x.HeroId == entityId);
                characterConfig = heroConfig;
            }

            return characterConfig;
        }

        public List<EntityId> GetHeroList()
        {
            // Hero ids in config order, one per entry, as a new list.
            return config.HeroConfigs.Select(hc => hc.HeroId).ToList();
        }
        public override void Dispose()
        {
            config = null;
            database = null;
            // Both requests are created in Initialize_Internal, so Dispose expects initialization
            // to have started.
            configRequest.Unload();
            databaseRequest.Unload();

            if (container != null) UnityEngine.Object.Destroy(container.gameObject);
            base.Dispose();
        }
    }
}

/*
 * Keeps a fixed set of statuses on every board entity whose id is listed in entityIds, for as long
 * as this effect lives. Init records the owner, subscribes to monster spawns, scans the board for
 * matching entities and applies each configured status to them. MonsterSpawned extends that same
 * list as matching characters appear later. Dispose walks the collected affectedEntities list to
 * take one stack of each status back off, then unsubscribes. OnDestroy goes through Dispose, so
 * the cleanup also runs when the component is destroyed.
 */
using System.Collections.Generic;
using Core;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using Modules.Character;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    ///     <para>When the owner is activated, applies a status to an entity with a specific id.</para>
    /// </summary>
    public class ApplyStatusForEntityIdStatusEffect : BaseStatusEffect
    {
        [SerializeField]
        private List<StatusDataId> statusIds;

        [SerializeField]
        private List<EntityId> entityIds;

        /// <summary>
        /// Every entity that received the statuses, from the board scan and from later spawns;
        /// Dispose uses it to know whom to strip.
        /// </summary>
        List<IEntity> affectedEntities = new List<IEntity>();
        /// <summary>
        /// Both modules are looked up once, when the component instance is created, and every later
        /// call reuses them.
        /// </summary>
        IBoardModule boardModule = GameEngine.Module<IBoardModule>();
	    IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();

		private IEntity owner;
        private bool disposed = false;
		
        /// <summary>
        /// <para>Necessary init to any status effect.</para>
        /// </summary>
        /// <param name="id">The id of the status the effect belong to.</param>
        /// <param name="owner">The entity that owns this effect.</param>
        /// <param name="status">An instance of the status that holds this effect.</param>
        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.owner = owner;
            gamePhasesModule.OnMonsterSpawn += MonsterSpawned;
            // Replaces the list rather than appending to it, so a repeated Init starts from the
            // current board contents.
            affectedEntities = FilterEntities(owner.TeamId);
            // Clearing the flag lets Dispose run its cleanup again after a new Init.
            disposed = false;
            foreach (var entity in affectedEntities) 
            {
                ApplyStatuses(entity);
            }
           
        }

		public override void Dispose()
        {
            // Guard so an explicit Dispose followed by OnDestroy doesn't remove stacks or
            // unsubscribe twice.
            if(disposed){
                return;
            }
            RemoveStatus();
            gamePhasesModule.OnMonsterSpawn -= MonsterSpawned;
            disposed = true;
        }

        public void OnDestroy()
        {
            Dispose();
        }

        /// <summary>
        /// Returns the board entities whose Id equals any entry in entityIds; for example, board
        /// ids A, B, C with entityIds {B} leave [B].
        /// </summary>
        List<IEntity> FilterEntities(TeamId teamId)
        {
            List<IEntity> entityList = new List<IEntity>();
            entityList.AddRange(boardModule.GetAllEntity(new List<Board.TargetValidation>()));
            // Walks backwards so removing an entry doesn't shift the indices still to be visited.
            for (int i = entityList.Count - 1; i >= 0; i--)
            {
                var entity = entityList[i];
                bool found = false;
                foreach (var id in entityIds)
                {
                    if(id == entity.Id){
                        found = true;
                    }
                }
                if(!found){
                    entityList.Remove(entity);
                }
            }
            return entityList;
        }

        void ApplyStatuses(IEntity e)
        {
            foreach (var statusId in statusIds)
            {
                // Each status is started as a coroutine on the engine runner, with the owner as
                // the source and -1 as the third argument.
                GameEngine.CoroutineRunner.Invoke(e.ReceiveStatus(statusId, owner, -1));
            }
        }

        void MonsterSpawned(BaseCharacter obj)
        {
            if (obj == null) { return; }
            bool contains = false;
            foreach (var entityId in entityIds)
            {
                // The loop stops at the first matching id, so a duplicate id in entityIds still
                // adds the character only once.
                if (entityId == obj.Id)
                {
                    // Added before the statuses are applied, so Dispose also strips them from
                    // entities that spawned later.
                    affectedEntities.Add(obj);
                    contains = true;
                    break;
                }
            }
            if(contains){
                ApplyStatuses(obj);
            }

        }

        void RemoveStatus(){
            foreach (var e in affectedEntities)
            {
                foreach (var statusId in statusIds)
                {
                    if(e != null){
                        // Takes exactly one stack of each status per tracked entity; entries that
                        // are now null are skipped.
                        e.RemoveStatusStack(statusId,1);
                    }
                }
            }
        }

    }
}

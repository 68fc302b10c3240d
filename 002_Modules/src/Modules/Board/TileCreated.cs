/*
 * Holds the data for one placed tile design: its id, the tile ids it covers, its difficulty, its
 * visual placement data, and a deferred routine that spawns its entities. The entity list exists
 * only after CreateEntitiesOnTile has run, so EntitiesCreated and GetEntitiesByType depend on that
 * call order. TileVisualInfo is an immutable bundle of position, rotation, parent transform and
 * visual asset paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Board
{
    public class TileCreated
    {
        private readonly TileDesignId id;
        private readonly List<TileId> tiles;
        private readonly ETileDifficulty difficulty;
        private readonly TileVisualInfo visualInfo;
        private readonly Func<List<IEntity>, IEnumerator> createEntities;
        
        private List<IEntity> entitiesCreated;
        /// <summary>
        /// The tiles list is stored by reference, not copied, and createEntities is invoked only
        /// later, by CreateEntitiesOnTile.
        /// </summary>
        public TileCreated(TileDesignId id,List<TileId> tiles, ETileDifficulty difficulty, TileVisualInfo visualInfo, Func<List<IEntity>, IEnumerator>createEntities)
        {
            this.id = id;
            this.tiles = tiles;
            this.difficulty = difficulty;
            this.visualInfo = visualInfo;
            this.createEntities = createEntities;
        }
        public TileDesignId Id => id;
        public List<TileId> Tiles => tiles;
        public ETileDifficulty Difficulty => difficulty;
        public TileVisualInfo VisualInfo => visualInfo;
        public List<IEntity> EntitiesCreated => entitiesCreated;

        /// <summary>
        /// Filters entitiesCreated with a single TargetValidation built for the requested type.
        /// </summary>
        public List<IEntity> GetEntitiesByType(EEntityType type)
        {
            var validations = new List<TargetValidation> {new TargetValidation(type)};
            return validations.Validate(entitiesCreated, null);
        }
        
        /// <summary>
        /// Each call starts a fresh list and yields the factory's enumerator, so the caller waits
        /// while the factory fills that list.
        /// </summary>
        public IEnumerator CreateEntitiesOnTile()
        {
            entitiesCreated = new List<IEntity>();

            yield return createEntities(entitiesCreated);
        }
    }

    public class TileVisualInfo
    {
        private readonly Vector3 visualPosition;
        private readonly Quaternion visualRotation;
        private readonly Transform visualContainer;
        private readonly ReadOnlyCollection<AssetPath> visuals;

        public TileVisualInfo(Vector3 visualPosition, Quaternion visualRotation, Transform visualContainer, ReadOnlyCollection<AssetPath> visuals)
        {
            this.visualPosition = visualPosition;
            this.visualRotation = visualRotation;
            this.visualContainer = visualContainer;
            this.visuals = visuals;
        }

        public Vector3 VisualPosition => visualPosition;
        public Quaternion VisualRotation => visualRotation;
        public Transform VisualContainer => visualContainer;
        public ReadOnlyCollection<AssetPath> Visuals => visuals;
    }
}

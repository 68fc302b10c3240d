/*
 * Holds one board square: its id, a named GameObject carrying a SquareInstance placed at the world
 * position the board module gives for that id, and the list of entities standing on it. Adding or
 * removing an entity notifies the other entities on the square and returns their non-null
 * callbacks for the caller to run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.Board
{
    internal class Square : ISquare
    {
        private const string squareName = "Square_{0}x{1}";
        
        private SquareInstance instance;
        /// <summary>
        /// The list accepts the same entity twice, and Remove drops only the first occurrence.
        /// </summary>
        private List<IEntity> entities = new List<IEntity>();

        public Square(SquareId id, Transform container)
        {
            Id = id;
            
            GameObject instanceGameObject = new GameObject(string.Format(squareName, id.x, id.y));
            instance = instanceGameObject.AddComponent<SquareInstance>();
            instance.Init(id);
            
            instanceGameObject.transform.SetParent(container);
            instanceGameObject.transform.position = GameEngine.Module<IBoardModule>().GetPositionFromSquareId(id);
        }

        public SquareId Id { get; private set; }

        public ReadOnlyCollection<IEntity> GetEntityOnSquare()
        {
            // The wrapper is a view over the live list, not a copy, so later adds and removes show
            // through it.
            return new ReadOnlyCollection<IEntity>(this.entities);
        }

        public ReadOnlyCollection<IEntity> GetEntityOnSquare(List<TargetValidation> validation, TeamId teamRef = null)
        {
            return new ReadOnlyCollection<IEntity>(ExtensionMethods.Validate(validation, GetEntityOnSquare(), teamRef));
        }

        public List<Func<IEnumerator>> RemoveEntity(IEntity entity)
        {
            List<Func<IEnumerator>> onCompletes = new List<Func<IEnumerator>>();
            // The entity is removed before notifying, so it is not told about itself. The e ==
            // entity check also skips a second copy still in the list.
            this.entities.Remove(entity);
            foreach (var e in this.entities)
            {
                if (e == entity) continue;
                var f = e.EntityLeftMySquare(entity);
                if (f != null) onCompletes.Add(f);
            }
            return onCompletes;
        }

        public List<Func<IEnumerator>> AddEntity(IEntity entity)
        {
            List<Func<IEnumerator>> onCompletes = new List<Func<IEnumerator>>();
            // The entity is appended first, then every other entity gets EntityEnteredMySquare,
            // and null callbacks are dropped.
            this.entities.Add(entity);
            foreach (var e in this.entities)
            {
                if (e == entity) continue;
                var f = e.EntityEnteredMySquare(entity);
                if (f != null) onCompletes.Add(f);
            }
            return onCompletes;
        }
    }
}

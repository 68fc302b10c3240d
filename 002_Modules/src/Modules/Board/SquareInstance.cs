/*
 * MonoBehaviour on each square's GameObject that records which square id the object stands for.
 */
using Core.DataTypes;
using UnityEngine;
using Modules.Entity;

namespace Modules.Board
{
    internal class SquareInstance : MonoBehaviour
    {
        private Transform cachedTransform;
        
        public SquareId Id { get; private set; }

        public void Init(SquareId id)
        {
            Id = id;
        }
    }
}

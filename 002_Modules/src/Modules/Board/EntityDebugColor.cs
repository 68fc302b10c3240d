/*
 * Inspector-serialized pair of an entity type and the color its squares are drawn with in editor
 * gizmos.
 */
using Core.Enum;
using System;
using UnityEngine;

namespace Modules.Board
{
    [Serializable]
    public class EntityDebugColor
    {
        [SerializeField]
        EEntityType entityType;

        [SerializeField]
        Color color;

        public EEntityType EntityType => entityType;

        public Color DebugColor => color;
    }
}

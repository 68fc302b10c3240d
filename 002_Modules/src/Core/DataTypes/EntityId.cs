/*
 * Key type: EntityIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class EntityId : Id<EntityId>
    {
        public EntityId(string id) : base(id) {}

        /// <summary>
        /// Every call returns one shared static instance.
        /// </summary>
        public static EntityId Invalid
        {
            get { return invalid; }
        }

        private static readonly EntityId invalid = new EntityId(string.Empty);
    }
}

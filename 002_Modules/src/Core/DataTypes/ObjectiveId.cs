/*
 * Key type: ObjectiveIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class ObjectiveId : Id<ObjectiveId>
    {
        public ObjectiveId(string id) : base(id) {}
    }
}

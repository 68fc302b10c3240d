/*
 * Key type: StatusIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class StatusId : Id<StatusId>
    {
        public StatusId(string id) : base(id) {}
    }
}

/*
 * Key type: StatusDataIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class StatusDataId : Id<StatusDataId>
    {
        public StatusDataId(string id) : base(id) {}
    }
}

/*
 * Key type: TrapIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class TrapId : Id<TrapId>
    {
        public TrapId(string id) : base(id) {}
    }
}

/*
 * Key type: StatModifierIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class StatModifierId : Id<StatModifierId>
    {
        public StatModifierId(string id) : base(id) {}
    }
}

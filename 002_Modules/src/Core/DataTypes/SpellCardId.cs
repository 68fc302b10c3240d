/*
 * Key type: SpellCardIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class SpellCardId : Id<SpellCardId>
    {
        public SpellCardId(string id) : base(id) {}
    }
}

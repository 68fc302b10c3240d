/*
 * Key type: EncounterIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class EncounterId : Id<EncounterId>
    {
        public EncounterId(string id) : base(id) {}
    }
}

/*
 * Key type: SoundBankIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class SoundBankId : Id<SoundBankId>
    {
        public SoundBankId(string id) : base(id) {}
    }
}

/*
 * Key type: SoundIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class SoundId : Id<SoundId>
    {
        public SoundId(string id) : base(id) {}

        /// <summary>
        /// Every call returns one shared static instance.
        /// </summary>
        public static SoundId Invalid
        {
            get { return invalid; }
        }

        private static readonly SoundId invalid = new SoundId(string.Empty);
    }
}

/*
 * Key type: SaveIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class SaveId : Id<SaveId>
    {
        public SaveId(string id) : base(id) {}

        /// <summary>
        /// Every call returns one shared static instance.
        /// </summary>
        public static SaveId Invalid
        {
            get { return invalid; }
        }

        private static readonly SaveId invalid = new SaveId(string.Empty);
    }
}

/*
 * Key type: IconIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class IconId : Id<IconId>
    {
        public IconId(string id) : base(id) {}

        /// <summary>
        /// Every call returns one shared static instance.
        /// </summary>
        public static IconId Invalid
        {
            get { return invalid; }
        }

        private static readonly IconId invalid = new IconId(string.Empty);
    }
}

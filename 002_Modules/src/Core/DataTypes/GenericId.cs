/*
 * Key type: GenericIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class GenericId : Id<GenericId>
    {
        public GenericId(string id) : base(id) {}

        /// <summary>
        /// Every call returns the same static instance, shared by all callers.
        /// </summary>
        public static GenericId Invalid
        {
            get { return invalid; }
        }

        private static readonly GenericId invalid = new GenericId(string.Empty);
    }
}

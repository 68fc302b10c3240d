/*
 * Key type whose instances equal only AttackSpellIds built from the same string.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class AttackSpellId : Id<AttackSpellId>
    {
        public AttackSpellId(string id) : base(id) {}

        /// <summary>
        /// Every call returns the same shared static instance.
        /// </summary>
        public static AttackSpellId Invalid
        {
            get { return invalid; }
        }

        private static readonly AttackSpellId invalid = new AttackSpellId(string.Empty);
    }
}

using System;
using UnityEngine;

namespace Core.DataTypes
{
    /// <summary>
    /// Key of a database entry, read from a string. Two ids of one type built from the same
    /// string are equal and hash alike, also once read back from JSON; an empty string marks no
    /// entry.
    /// </summary>
    [Serializable]
    public abstract class Id<T> where T : Id<T>
    {
        [SerializeField] private string id;

        protected Id(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// False for an empty string, as held by Invalid.
        /// </summary>
        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(id); }
        }

        private string Value
        {
            get { return id ?? string.Empty; }
        }

        public override bool Equals(object obj)
        {
            Id<T> other = obj as Id<T>;
            return !ReferenceEquals(other, null) && Value == other.Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        /// The string the id was built from.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }

        public static bool operator ==(Id<T> left, Id<T> right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(Id<T> left, Id<T> right)
        {
            return !(left == right);
        }
    }
}

using System;
using UnityEngine;

namespace Core.DataTypes
{
    /// <summary>
    /// Grid position used as a key: two ids of one type with the same x and y are equal and hash
    /// alike.
    /// </summary>
    [Serializable]
    public abstract class Vector2Id<T>
    {
        public int x;
        public int y;

        protected Vector2Id(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Squared distance, in cells, to other, which must be non-null.
        /// </summary>
        public float SqrDistanceTo(T other)
        {
            Vector2Id<T> target = (Vector2Id<T>)(object)other;
            float dx = target.x - x;
            float dy = target.y - y;
            return dx * dx + dy * dy;
        }

        public override bool Equals(object obj)
        {
            Vector2Id<T> other = obj as Vector2Id<T>;
            return !ReferenceEquals(other, null) && x == other.x && y == other.y;
        }

        public override int GetHashCode()
        {
            return unchecked(x * 397 ^ y);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }

        public static bool operator ==(Vector2Id<T> left, Vector2Id<T> right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(Vector2Id<T> left, Vector2Id<T> right)
        {
            return !(left == right);
        }
    }
}

/*
 * Defines two serializable integer grid identifiers, TileId and SquareId, built on Vector2Id. Each
 * adds and subtracts component-wise and returns a new instance. SquareId also provides a shared
 * Invalid marker with int.MaxValue on both axes.
 */
using System;
using UnityEngine;

namespace Core.DataTypes
{
    [Serializable]
    public class TileId : Vector2Id<TileId>
    {
        public TileId(int x, int y) : base(x, y){}
        
        public static TileId operator +(TileId left, TileId right)
        {
            // Each axis is added separately, so (2,3) + (1,-1) gives (3,2).
            return new TileId(left.x + right.x, left.y + right.y);
        }

        public static TileId operator -(TileId left, TileId right)
        {
            return new TileId(left.x - right.x, left.y - right.y);
        }
    }
    
    [Serializable]
    public class SquareId : Vector2Id<SquareId>
    {
        public SquareId(int x, int y) : base(x, y) {}

        public static SquareId operator +(SquareId left, SquareId right)
        {
            // Under C#'s default unchecked arithmetic, adding a positive offset to Invalid wraps
            // around to negative coordinates.
            return new SquareId(left.x + right.x, left.y + right.y);
        }

        public static SquareId operator -(SquareId left, SquareId right)
        {
            return new SquareId(left.x - right.x, left.y - right.y);
        }

        public static SquareId Invalid
        {
            get { return invalid; }
        }

        /// <summary>
        /// A single instance is created once when the type is initialized, and every use of Invalid
        /// returns that same object.
        /// </summary>
        private static readonly SquareId invalid = new SquareId(int.MaxValue, int.MaxValue);

    }

}

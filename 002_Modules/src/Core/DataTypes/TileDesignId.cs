/*
 * Key type: TileDesignIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class TileDesignId : Id<TileDesignId>
    {
        public TileDesignId(string id) : base(id) {}
    }
}

/*
 * Key type: ItemIds from equal strings are equal and hash alike.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class ItemId : Id<ItemId>
    {
        public ItemId(string id) : base(id) {}
    }
}

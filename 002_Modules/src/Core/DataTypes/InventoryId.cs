/*
 * Key type: InventoryIds from equal strings are equal; other id kinds never are.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class InventoryId : Id<InventoryId>
    {
        public InventoryId(string id) : base(id) {}
    }
}

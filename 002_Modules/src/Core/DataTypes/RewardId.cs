/*
 * Key type: RewardIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class RewardId : Id<RewardId>
    {
        public RewardId(string id) : base(id) {}
    }
}

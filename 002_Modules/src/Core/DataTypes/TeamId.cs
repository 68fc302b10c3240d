/*
 * Key type: TeamIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class TeamId : Id<TeamId>
    {
        public TeamId(string id) : base(id) {}
    }
}

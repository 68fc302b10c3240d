/*
 * Records how one team regards other teams by mapping each other team's id to an alignment side,
 * which can be set, replaced, removed and looked up.
 */
using System.Collections.Generic;

using Core.DataTypes;
using Core.Enum;

namespace Modules.GamePhases
{
    public class Team : ITeam
    {
        #region Fields
        private TeamId id;
        private Dictionary<TeamId, EEntitySide> alignements = new Dictionary<TeamId, EEntitySide>();
        #endregion Fields

        public Team(TeamId teamId) { id = teamId; }
        #region Methods
        public void SetTeamAlignement(TeamId idToSet, EEntitySide alignement)
        {
            // Repeated calls for the same id keep only the last alignment given.
            if(!alignements.ContainsKey(idToSet))
                alignements.Add(idToSet, alignement);
            else
                alignements[idToSet] = alignement;
        }
        public void RemoveTeam(TeamId idToRemove)
        {
            // Removing an id that was never set does nothing.
            if (alignements.ContainsKey(idToRemove))
                alignements.Remove(idToRemove);
        }

        public EEntitySide GetAlignement(TeamId opposingTeam)
        {
            // Looking up an id that was never set, or was removed, throws KeyNotFoundException.
            return alignements[opposingTeam];
        }
        #endregion Methods

        #region Properties
        public TeamId Id
        {
            get
            {
                return id;
            }
        }
        #endregion Properties
    }
}

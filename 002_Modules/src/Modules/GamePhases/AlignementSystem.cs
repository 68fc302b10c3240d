using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;

namespace Modules.GamePhases
{
    /// <summary>
    /// The teams on the board and how each one sees the others. A team is an ally of itself;
    /// alignments between two teams are set both ways. Asking about a team that was never added,
    /// or a pair never aligned, throws, as Team does.
    /// </summary>
    public class AlignementSystem : IAlignementSystem
    {
        /// <summary>
        /// The default teams: heroes and monsters are enemies, and the neutral team (chests,
        /// quest items) is neutral to both.
        /// </summary>
        private static readonly TeamId Heroes = new TeamId("Heroes");
        private static readonly TeamId Monsters = new TeamId("Monsters");
        private static readonly TeamId Neutral = new TeamId("Neutral");

        private Dictionary<TeamId, ITeam> teams = new Dictionary<TeamId, ITeam>();

        public void DefaultTeamInit()
        {
            AddTeam(Heroes);
            AddTeam(Monsters);
            AddTeam(Neutral);

            AddAlignement(Heroes, Monsters, EEntitySide.Enemy);
            AddAlignement(Heroes, Neutral, EEntitySide.Neutral);
            AddAlignement(Monsters, Neutral, EEntitySide.Neutral);
        }

        /// <summary>
        /// A team already present is kept as it is.
        /// </summary>
        public void AddTeam(TeamId idToAdd)
        {
            if (teams.ContainsKey(idToAdd))
            {
                return;
            }

            var team = new Team(idToAdd);
            team.SetTeamAlignement(idToAdd, EEntitySide.Ally);
            teams.Add(idToAdd, team);
        }

        /// <summary>
        /// Also drops what the other teams held about it.
        /// </summary>
        public void RemoveTeam(TeamId idToRemove)
        {
            teams.Remove(idToRemove);
            foreach (var team in teams.Values)
            {
                team.RemoveTeam(idToRemove);
            }
        }

        public void AddAlignement(TeamId t1, TeamId t2, EEntitySide alignement)
        {
            teams[t1].SetTeamAlignement(t2, alignement);
            teams[t2].SetTeamAlignement(t1, alignement);
        }

        public EEntitySide GetAlignement(IEntity e1, IEntity e2)
        {
            return GetAlignement(e1.TeamId, e2.TeamId);
        }

        public EEntitySide GetAlignement(TeamId team1, TeamId team2)
        {
            return teams[team1].GetAlignement(team2);
        }
    }
}

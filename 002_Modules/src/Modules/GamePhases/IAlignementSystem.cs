/*
 * Contract for a system that keeps teams and the side relation between pairs of teams, answering
 * it either for two team ids or for two entities.
 */
using Core.DataTypes;
using Core.Enum;
using Core.Interface;

namespace Modules.GamePhases
{
	public interface IAlignementSystem
	{
		void DefaultTeamInit();
		void AddTeam(TeamId idToAdd);
		void RemoveTeam(TeamId idToRemove);
		void AddAlignement(TeamId t1, TeamId t2, EEntitySide alignement);
		EEntitySide GetAlignement(IEntity e1, IEntity e2);
		EEntitySide GetAlignement(TeamId team1, TeamId team2);
	}
}

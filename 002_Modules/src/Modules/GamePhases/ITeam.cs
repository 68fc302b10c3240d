/*
 * Contract for one team, identified by TeamId, that records its alignment toward other teams and
 * answers it for a given opposing team.
 */
using Core.DataTypes;
using Core.Enum;

namespace Modules.GamePhases
{
	public interface ITeam
	{
		TeamId Id { get; }

		void SetTeamAlignement(TeamId idToAdd, EEntitySide alignement);
		void RemoveTeam(TeamId idToRemove);
		EEntitySide GetAlignement(TeamId opposingTeam);
	}
}

/*
 * Events a tutorial can react to, numbered from 0 in declaration order.
 */
namespace Modules.Tutorial
{

	public enum ETutorialEvent
	{
		HeroPhaseStart,
		SquareClick,
		MonsterTurn,
		EncounterPhaseStart,
		MovementDone,
		ButtonClick,
		GameStart,
		ExplorationPhaseStart,
		MonsterSpawned
	}
}

/*
 * Lists the game phases; values run from 0 in declaration order, so reordering changes each
 * member's number.
 */
namespace Modules.GamePhases
{
	public enum EPhase
	{
		Board_Init,
		Hero_Positioning,
		Hero_Phase,
		Exploration_Phase,
		Villain_Phase,
		Game_Over,
		Free_Explore,
		Quest_Complete,
		Encounter_Phase
	}
}

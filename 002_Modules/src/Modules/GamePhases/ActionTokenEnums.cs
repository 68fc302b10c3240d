/*
 * Enumerates the kinds of action token and the action modes, the latter including a NONE value.
 */
namespace Modules.GamePhases
{
	public enum ActionTokenType
	{
		Move,
		MoveOrAction,
		Action
	}
	public enum ActionMode
	{
		NONE,
		MOVE,
		POWER
	}
}

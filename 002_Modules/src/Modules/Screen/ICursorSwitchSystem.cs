/*
 * Declares one method that switches the cursor to a given ECursorType.
 */
using Core.Enum;

namespace Modules.Screen
{
	public interface ICursorSwitchSystem
	{
		void UpdateCursor(ECursorType cursorType);
	}
}

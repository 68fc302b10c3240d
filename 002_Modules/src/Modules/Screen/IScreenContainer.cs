/*
 * Declares one method that adds a Unity Canvas to the container.
 */
using UnityEngine;

namespace Modules.Screen
{
	public interface IScreenContainer
	{
		void Add(Canvas canvas);
	}
}

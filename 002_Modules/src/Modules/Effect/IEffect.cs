/*
 * Declares a parameterless void delegate type for start-result events; nothing else is declared
 * here.
 */
using Core.Interface;

namespace Modules.Effect
{
	public delegate void StartResultEvent();
}

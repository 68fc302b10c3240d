/*
 * Contract for a status that carries the entity that applied it, plus a stack count and a
 * duration, each changed through a Modify method taking an int count.
 */
using Core.Interface;

namespace Modules.AlbeTiaStatus
{
	public interface ICompositeStatus
	{
		IEntity Source { get; }
		int Stack { get; }
		int Duration { get; }

		void ModifyStack(int count);
		void ModifyDuration(int count);
	}
}

/*
 * Declares a single coroutine hook that implementers run for spawning from board initialisation.
 */
using System.Collections;

namespace Modules.Entity
{
	public interface ISpawnFromBoardInit
	{
		IEnumerator SpawnFromBoardInit();
	}
}

/*
 * Declares one rule check that gets the spawner and an entity id and returns whether the rule
 * passes.
 */
using Core.DataTypes;

namespace Modules.Spawning
{
	public interface ISpawningRule
	{
		bool ValidateRule(MonsterSpawner monsterSpawner, EntityId id);
	}
}

using Core.DataTypes;
using UnityEngine;

namespace Modules.Spawning
{
	/// <summary>
	/// The spawning rules of an adventure: every ISpawningRule component on this object. A monster
	/// may spawn only when all of them accept it; with none, every monster may.
	/// </summary>
	public class SpawningRuleset : MonoBehaviour
	{
		public bool ValidateRules(MonsterSpawner monsterSpawner, EntityId id)
		{
			foreach (var rule in GetComponents<ISpawningRule>())
			{
				if (!rule.ValidateRule(monsterSpawner, id))
				{
					return false;
				}
			}
			return true;
		}
	}
}

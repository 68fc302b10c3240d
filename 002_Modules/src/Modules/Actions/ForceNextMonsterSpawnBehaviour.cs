/*
 * Picks one entity id at random from spawnPossibilities and queues it as the next monster spawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.Actions
{
	public class ForceNextMonsterSpawnBehaviour : BaseBehaviour
	{
		[SerializeField] private List<EntityId> spawnPossibilities;

		public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
		{
			// The integer Range excludes its maximum, so every index from 0 to Count - 1 can be
			// drawn; an empty list makes indexing throw.
			EntityId id = spawnPossibilities[UnityEngine.Random.Range(0, spawnPossibilities.Count)];
			GameEngine.Module<IGamePhasesModule>().AddNextMonsterSpawn(id);

			yield break;
		}
	}
}

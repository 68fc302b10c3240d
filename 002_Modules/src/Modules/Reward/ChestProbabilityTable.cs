/*
 * Probability table asset listing chest rarities, each with a float probability, and exposing them
 * as a read-only view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Enum;
using Util.Weight;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Modules.Reward
{
	[System.Serializable]
	public class ChestProbability
	{
		[SerializeField]
		private ERarity chestRarity;
		[SerializeField]
		private float probability;

		public ERarity ChestRarity { get { return chestRarity; } }
		public float Probability { get { return probability; } }
	}

	public class ChestProbabilityTable : ProbabilityTable
	{
		[SerializeField]
		private List<ChestProbability> chestProbabilities;

		public ReadOnlyCollection<ChestProbability> ChestProbabilities
		{
			// The wrapper shares the serialized list, so callers see later changes but cannot edit
			// the list through it.
			get { return new ReadOnlyCollection<ChestProbability>(chestProbabilities); }
		}
	}
}

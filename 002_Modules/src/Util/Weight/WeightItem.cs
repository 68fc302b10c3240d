/*
 * Holds one entry of a weighted draw: an id with a current weight that percentage adjustments move
 * between zero and the fixed maxWeight.
 */
using Core.DataTypes;
using UnityEngine;

namespace Util.Weight {
	/// <summary>
	/// Item used in weighted draws
	/// </summary>
	internal class WeightItem<T> where T : Id<T> {
		public float maxWeight;

		public WeightItem(T id, float maxWeight) {
			this.id = id;
			this.maxWeight = weight = maxWeight;
		}

		public T id { get; private set; }
		public float weight { get; private set; }

		public void ApplyPercentageToWeight(float percentage) {
			// The percentage is a fraction of maxWeight. With a maxWeight and weight of 10, -0.3
			// gives 7, and then +0.5 gives 12, which is clamped to 10.
			weight += percentage * maxWeight;

			weight = Mathf.Clamp(weight, 0, maxWeight);
		}

		public WeightItem<T> Clone() {
			return new WeightItem<T>(id, maxWeight) {
				weight = weight
			};
		}
	}
}

using Core.DataTypes;
using Modules.Quest;
using UnityEngine;

namespace Util.Weight {
	/// <summary>
	/// Per-difficulty rule that shifts one element's draw chance after each draw, depending on
	/// whether that element was drawn.
	/// </summary>
	public class DrawPercentRulePerDifficulty<T> : RulePerDifficulty, IDrawRule<T> where T : Core.DataTypes.Id<T> {
		[SerializeField]
		[Range(-100, 100)]
		private float missedAdjustment;

		[SerializeField]
		[Range(-100, 100)]
		private float hitAdjustment;

		[SerializeField]
		[Range(0, 100)]
		private float initialPercent;

		[SerializeField]
		private int drawNeeded;

		[SerializeField]
		private int stopAtTargetCount;

		private float percentChance;

		/// <summary>
		/// The base returns null, so a subclass must override it for hits to ever register.
		/// </summary>
		public virtual T Id => null;

		public float MissedAdjustment => missedAdjustment;
		public float HitAdjustment => hitAdjustment;
		public int DrawNeeded => drawNeeded;
		public int StopAtTargetCount => stopAtTargetCount;
		public float InitialPercent => initialPercent;
		/// <summary>
		/// A rule is active when all of these are true:
		///		at least drawNeeded total weight draws have occured
		///		this element was drawn less than stopAtTargetCount times
		/// </summary>
		public bool IsRuleActive(int weightSystemDrawCount, int thisElementDrawnCount) {
			return weightSystemDrawCount >= drawNeeded && thisElementDrawnCount < stopAtTargetCount;
		}

		/// <summary>
		/// Get percent in range from -100 to 100
		/// </summary>
		public float GetPercentModifierOnDraw(T draw) {
			// Values are percents from -100 to 100; the caller converts the scale.
			return draw == Id ? hitAdjustment : missedAdjustment;
		}
	}
}

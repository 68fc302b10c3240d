/*
 * Conditional reward linked to a Recommendation component set in the inspector.
 */
using Core.DataTypes;
using Modules.Reward;
using UnityEngine;

namespace Modules.Quest
{
    public class RecommendationConditionalReward : ConditionalReward
    {
        [SerializeField] private Recommendation recommendation;

        public Recommendation Recommendation { get { return recommendation; } }
    }
}

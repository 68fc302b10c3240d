/*
 * Base component exposing a serialized reward id for conditional reward subclasses.
 */
using Core.DataTypes;
using Modules.Reward;
using UnityEngine;

namespace Modules.Quest
{
    public abstract class ConditionalReward : MonoBehaviour
    {
        [SerializeField] protected RewardId rewardId;
        public RewardId RewardId { get { return rewardId; } }
    }
}

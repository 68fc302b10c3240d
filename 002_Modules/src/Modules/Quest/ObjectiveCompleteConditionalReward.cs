/*
 * Conditional reward linked to a specific Objective component set in the inspector, alongside the
 * base reward id.
 */
using Modules.Reward;
using UnityEngine;

namespace Modules.Quest
{
    public class ObjectiveCompleteConditionalReward : ConditionalReward
    {
        [SerializeField] private Objective objective;

        public Objective Objective
        {
            get { return objective; } 
        }

        
    }
}

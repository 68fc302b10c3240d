/*
 * Victory condition naming an Objective and the ETrigger for completing quest resolution. Both are
 * set in the inspector and exposed read-only.
 */
using System;
using Core.DataTypes;
using Core.Enum;
using UnityEngine;

namespace Modules.Quest
{
    public class ObjectiveCompleteVictoryCondition : VictoryCondition
    {
        [SerializeField] private Objective objective;
        [SerializeField] private ETrigger questResolutionCompletionTrigger;
        
        public Objective Objective { get { return objective; } }
        public ETrigger QuestResolutionCompletionTrigger { get { return questResolutionCompletionTrigger; } }

        public override void CheckResolution()
        {
            throw new NotImplementedException();
        }
    }
}

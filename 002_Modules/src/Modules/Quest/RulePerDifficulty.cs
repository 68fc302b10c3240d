/*
 * Rule component that applies to the difficulties set in its bit mask and carries a description
 * localization id. ObjectivePerDifficulty lists these rules to activate at completion.
 */
using Core.Enum;
using I2.Loc;
using UnityEngine;
using Util.Weight;

namespace Modules.Quest
{
    public class RulePerDifficulty : MonoBehaviour, IRule
    {
        [SerializeField] 
        [BitMask(typeof(EDifficulty))]
        protected EDifficulty difficulty;
        [SerializeField] 
        protected string descriptionLocId;
        
        public EDifficulty Difficulty
        {
            get { return difficulty; }
        }

        
    }
}

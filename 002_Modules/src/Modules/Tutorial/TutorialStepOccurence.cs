/*
 * Serializable pair of a tutorial step and a count. The config uses the count as the number of
 * completions a step needs, while saves reuse the same type with the count holding completions so
 * far.
 */
#region Usings

using System;
using Core.Enum;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    [Serializable]
    public class TutorialStepOccurence
    {
        #region Editor Serialized Variables
        [SerializeField]
        private ETutorialSteps tutorialStep;
        [SerializeField]
        private int occurenceNeeded;
        #endregion
        #region Accessors
        public int OccurenceNeeded => occurenceNeeded;
        public ETutorialSteps TutorialStep => tutorialStep;
        #endregion
        #region Constructor
        public TutorialStepOccurence(ETutorialSteps tutorialStep, int occurenceNeeded)
        {
            this.tutorialStep = tutorialStep;
            this.occurenceNeeded = occurenceNeeded;
        }
        #endregion
    }
}

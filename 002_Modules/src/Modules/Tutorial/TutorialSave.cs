#region Usings
using System.Collections.Generic;
using Modules.Tutorial;
using UnityEngine;
#endregion

namespace Modules.Tutorial
{
    /// <summary>
    /// Actual save of all tutorial progression
    /// Use Save method to save all data
    /// </summary>
    [System.Serializable]
    public class TutorialSave : SaveData
    {
        #region Variables
        [SerializeField]
        private List<TutorialStepOccurence> completedSteps = new List<TutorialStepOccurence>();
        #endregion

        #region Accessors
        public List<TutorialStepOccurence> CompletedSteps => completedSteps;
        #endregion

        #region Methods
        /// <summary>
        /// The given list is kept as is, not copied, so later changes to that list show in the
        /// save.
        /// </summary>
        public void Save(List<TutorialStepOccurence> completedSteps)
        {
            this.completedSteps = completedSteps;
        }
        #endregion
    }
}

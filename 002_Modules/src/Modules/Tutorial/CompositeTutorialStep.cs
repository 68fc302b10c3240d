/*
 * Plays a serialized list of tutorial steps in list order. Each step's coroutine is yielded, so
 * the next step starts only after it finishes. The composite passes itself to every step so they
 * can read or clear the shared WaitAfterEvent flag.
 */
#region Usings

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    public class CompositeTutorialStep : MonoBehaviour
    {
        #region Serialized Editor Variables
        [SerializeField]
        private List<BaseTutorialStep> steps;
        #endregion

        #region Variables
        /// <summary>
        /// This field is static, so WaitAfterEvent is one flag shared by every
        /// CompositeTutorialStep instance. A release step in a later composite can clear a wait set
        /// in an earlier one.
        /// </summary>
        private static bool waitAfterEvent;
        #endregion

        #region Accessors
        public bool WaitAfterEvent
        {
            get => waitAfterEvent;
            set => waitAfterEvent = value;
        }
        #endregion

        #region Methods
        public IEnumerator Play()
        {
            foreach (BaseTutorialStep step in steps)
                yield return step.PlayStep(this);
        }
        #endregion
    }
}

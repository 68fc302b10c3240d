/*
 * Tutorial step that shows the tutorial hint screen with the serialized info through the tutorial
 * module. If waitForDisplayEnding is true, it holds for info.DisplayDuration seconds before
 * finishing. If false, it finishes at once and leaves the hint to be closed later.
 */
#region Usings

using System.Collections;
using Core.Interface;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    public class DisplayHintTutorialStep : BaseTutorialStep
    {
        #region Serialized Editor Variables
        [SerializeField]
        private TutorialHintInfo info;

        [SerializeField]
        private bool waitForDisplayEnding;
        #endregion

        #region Methods
        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            GameEngine.Module<ITutorialModule>().DisplayHint(info);

            if(waitForDisplayEnding)
                yield return new WaitForSeconds(info.DisplayDuration);
        }
        #endregion
    }
}

/*
 * Tutorial step that shows a tutorial popup and then waits frame by frame until the popup calls
 * the OnConfirm callback installed here. After confirmation it waits one more frame before the
 * next step starts.
 */
#region Usings

using System.Collections;
using Core.Enum;
using Core.Interface;
using Modules.Tutorial;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    public class DisplayPopupTutorialStep : BaseTutorialStep
    {
        #region Serialized Editor Variables
        [SerializeField]
        private TutorialPopupInfo info;
        #endregion
        #region Methods
        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            bool waitConfirmation = true;
            // This replaces any earlier OnConfirm on the serialized info object. The lambda clears
            // the local flag that the loop below polls.
            info.OnConfirm = () => waitConfirmation = false;
                
            GameEngine.Module<ITutorialModule>().DisplayTutorialPopup(info);
            while (waitConfirmation)
                yield return null;

            yield return null;
        }
        #endregion
    }
}

/*
 * Tutorial step that unloads the tutorial hint screen through the screen module and ends in the
 * same frame. It closes a hint left open by a display-hint step that did not wait.
 */
#region Usings

using System.Collections;
using Core.Enum;
using Core.Interface;
using UnityEngine;
#endregion

namespace Modules.Tutorial
{
    public class HideHintTutorialStep : BaseTutorialStep
    {
        #region Methods
        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            IScreenModule screenModule = GameEngine.Module<IScreenModule>();
            screenModule.UnloadScreen(EScreen.TutorialHint);

            yield break;
        }
        #endregion
    }
}

/*
 * Tutorial step that clears the composite's WaitAfterEvent flag, letting a
 * WaitForEventTutorialStep handler held after its event finish.
 */
#region Usings

using System.Collections;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    public class ReleaseEventWaiterTutorialStep : BaseTutorialStep
    {
        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            cts.WaitAfterEvent = false;
            yield break;
        }
    }
}

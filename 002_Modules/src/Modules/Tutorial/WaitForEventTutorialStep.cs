/*
 * Tutorial step that waits for one tutorial event type. When waitForReleaseAfterEvent is set, it
 * also raises the shared WaitAfterEvent flag. Once the event arrives, its handler ends the step
 * but keeps running until a ReleaseEventWaiterTutorialStep clears the flag. Until then it holds
 * the NotifyTutorialEvent caller while later steps play.
 */
#region Usings

using System.Collections;
using Core.Enum;
using Core.Interface;
using UnityEngine;
#endregion

namespace Modules.Tutorial
{
    public class WaitForEventTutorialStep : BaseTutorialStep
    {
        #region Serialized Editor Variables
        [SerializeField]
        private bool waitForReleaseAfterEvent;

        [SerializeField]
        private ETutorialEvent eventType;
        #endregion

        /// <summary>
        /// Stored so that ReceiveEvent can read the wait flag after PlayStep has moved on.
        /// </summary>
        private CompositeTutorialStep cts;
        private bool waitForEvent;

        #region Methods
        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            this.cts = cts;
            if (waitForReleaseAfterEvent && !cts.WaitAfterEvent)
                cts.WaitAfterEvent = true;

            GameEngine.Module<ITutorialModule>().OnTutorialEventReceived += ReceiveEvent;
            waitForEvent = true;
            while (waitForEvent)
                yield return null;
        }

        public IEnumerator ReceiveEvent(ETutorialEvent type)
        {
            // Other event types are ignored, and the handler stays subscribed.
            if (eventType == type)
            {
                waitForEvent = false;

                if (waitForReleaseAfterEvent)
                {
                    // Unsubscribing only after the release keeps this handler registered during
                    // the hold. Removing it then does not disturb the current notification, which
                    // iterates a snapshot of the handlers.
                    while (cts.WaitAfterEvent)
                        yield return null;

                    GameEngine.Module<ITutorialModule>().OnTutorialEventReceived -= ReceiveEvent;
                }
                else
                    GameEngine.Module<ITutorialModule>().OnTutorialEventReceived -= ReceiveEvent;
            }
        }
        #endregion
    }
}

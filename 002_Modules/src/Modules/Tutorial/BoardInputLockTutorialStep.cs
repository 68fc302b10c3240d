/*
 * Tutorial step that locks or unlocks board input in the game phases module, following the
 * serialized isLocked value, and completes in the same frame without waiting.
 */
#region Usings

using System.Collections;
using Modules.GamePhases;
using Modules.Vfx;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    public class BoardInputLockTutorialStep : BaseTutorialStep
    {
        #region Serialized Editor Variables
        [SerializeField]
        private bool isLocked;
        #endregion

        #region Methods
        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            GameEngine.Module<IGamePhasesModule>().ToggleBoardInputLock(isLocked);

            yield break;
        }
        #endregion
    }
}

/*
 * Tutorial step that changes the input module's locks according to a serialized mode. UnlockAll
 * clears every lock, LockAll sets the general lock, and Specific sets a lock for the serialized
 * input action. The step completes in the same frame.
 */
#region Usings

using System.Collections;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
#endregion

namespace Modules.Tutorial
{
    public class ToggleInputTutorialStep : BaseTutorialStep
    {
        #region Editor Serialized Variables
        [SerializeField]
        private EInputLockType blockInput;

        [SerializeField]
        private InputActionId specificInput;
        #endregion

        #region Enum
        private enum EInputLockType
        {
            UnlockAll = 0,
            LockAll = 1,
            Specific = 2
        }
        #endregion

        #region Methods
        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            IInputModule inputModule = GameEngine.Module<IInputModule>();

            switch (blockInput)
            {
                case EInputLockType.UnlockAll:
                    inputModule.ClearAllInputLocks();
                    break;

                case EInputLockType.LockAll:
                    inputModule.ToggleInputLock(true);
                    break;

                // specificInput is read only in this mode, and the other modes ignore it.
                case EInputLockType.Specific:
                    inputModule.SetSpecificInputLock(specificInput);
                    break;
            }

            yield break;
        }
        #endregion
    }
}

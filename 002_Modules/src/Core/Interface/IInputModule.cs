/*
 * Reads input actions per player, rebinds keys, switches the keyboard layout mapping, and locks
 * input globally or per action.
 */
using System;
using System.Collections;
using Core.DataTypes;
using UnityEngine;

namespace Core.Interface
{
    public interface IInputModule : IBaseModule, IDisposable
    {
        /// <summary>
        /// playerId defaults to 0.
        /// </summary>
        bool IsInputUsed(InputActionId id, int playerId = 0);
        
        Modules.AlbeTiaInput.InputInfo GetInputInfo(InputActionId id, int playerId = 0);

        /// <summary>
        /// A coroutine that waits for a key; the callback receives a bool, the KeyCode and a
        /// string.
        /// </summary>
        IEnumerator WaitForNewKey(InputActionId linkedAction, Action<bool, KeyCode, string> onKeyDown);
        
        void ChangeShortcut(InputActionId linkedAction, KeyCode key);

        void SwitchKeyboardQwertyAzerty(bool isQwerty);

        void ToggleInputLock(bool isLocked);

        void SetSpecificInputLock(InputActionId id);

        void ClearAllInputLocks();
    }
}

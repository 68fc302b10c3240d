#region Usings

using System;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    /// <summary>
    /// A popup shown by the TutorialPopup screen; OnConfirm is called when the player confirms it.
    /// </summary>
    [Serializable]
    public class TutorialPopupInfo
    {
        #region Editor Serialized Variables
        [SerializeField, LocId]
        private string textLocId;
        #endregion
        #region Accessors
        public string TextLocId => textLocId;
        public Action OnConfirm { get; set; }
        #endregion
    }
}

#region Usings

using System;
#endregion


namespace Modules.Tutorial
{
    /// <summary>
    /// A popup shown by the TutorialPopup screen; OnConfirm is called when the player confirms it.
    /// </summary>
    [Serializable]
    public class TutorialPopupInfo
    {
        #region Accessors
        public Action OnConfirm { get; set; }
        #endregion
    }
}

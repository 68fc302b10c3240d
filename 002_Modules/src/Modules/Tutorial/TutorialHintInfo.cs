#region Usings

using System;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    /// <summary>
    /// A hint shown by the TutorialHint screen for its display duration; steps can wait for it.
    /// </summary>
    [Serializable]
    public class TutorialHintInfo
    {
        #region Editor Serialized Variables
        [SerializeField]
        private float displayDuration;
        [SerializeField, LocId]
        private string textLocId;
        #endregion
        #region Accessors
        public float DisplayDuration => displayDuration;
        public string TextLocId => textLocId;
        #endregion
    }
}

#region Usings

using System;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    /// <summary>
    /// A hint shown by the TutorialHint screen; steps can wait for its display duration.
    /// </summary>
    [Serializable]
    public class TutorialHintInfo
    {
        #region Editor Serialized Variables
        [SerializeField]
        private float displayDuration;
        #endregion
        #region Accessors
        public float DisplayDuration => displayDuration;
        #endregion
    }
}

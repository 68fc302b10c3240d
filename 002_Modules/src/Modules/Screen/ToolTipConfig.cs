using System.Collections.Generic;
using UnityEngine;

namespace Modules.Screen
{
    /// <summary>
    /// Asset giving the prefab shown for each tooltip type. The prefab carries a ToolTipView.
    /// </summary>
    public class ToolTipConfig : ScriptableObject
    {
        [SerializeField]
        private List<ToolTipEntry> toolTips;

        /// <summary>
        /// A type with no entry throws.
        /// </summary>
        public GameObject GetPrefab(ToolTipSystem.EToolTipType type)
        {
            return toolTips.Find(t => t.Type == type).Prefab;
        }
    }

    [System.Serializable]
    public class ToolTipEntry
    {
        [SerializeField]
        private ToolTipSystem.EToolTipType type;
        [SerializeField]
        private GameObject prefab;

        public ToolTipSystem.EToolTipType Type => type;
        public GameObject Prefab => prefab;
    }
}

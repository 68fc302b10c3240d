/*
 * Editor-set asset holding the list of cursor type to texture entries that the cursor switch
 * system searches, plus a serialized cursor offset; code can read both but not change them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Screen
{
    public class CursorSwitchSystemConfig : ScriptableObject
    {
        [SerializeField]
        private List<CursorSwitchEntry> actions;
        [SerializeField]
        private Vector2 cursorOffset;

        public List<CursorSwitchEntry> Actions
        {
            get
            {
                return actions;
            }
        }

        public Vector2 CursorOffset
        {
            get
            {
                return cursorOffset;
            }
        }
    }

    /// <summary>
    /// Serializable so entries can be edited inline inside the config's list; if two entries share
    /// a cursor type, the switch system takes the first one.
    /// </summary>
    [System.Serializable]
    public class CursorSwitchEntry
    {
        [SerializeField]
        private Core.Enum.ECursorType cursorType;
        [SerializeField]
        private Texture2D cursorTexture;

        public Texture2D CursorTexture
        {
            get
            {
                return cursorTexture;
            }
        }

        public Core.Enum.ECursorType CursorType
        {
            get
            {
                return cursorType;
            }
        }
    }
}

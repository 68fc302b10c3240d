/*
 * Editor settings asset holding the per-entity-type gizmo colors that SquareDesign looks up, plus
 * a default color.
 */
using UnityEngine;

namespace Modules.Board
{
    public class TileEditorConfig : ScriptableObject
    {
        [SerializeField]
        EntityDebugColor[] entityColors;

        [SerializeField]
        Color defaultColor = Color.green;

        public EntityDebugColor[] EntityColors => entityColors;

        public Color DefaultColor => defaultColor;
    }
}

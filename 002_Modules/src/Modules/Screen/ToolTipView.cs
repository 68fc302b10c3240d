using Modules.Board;
using TMPro;
using UnityEngine;

namespace Modules.Screen
{
    /// <summary>
    /// The shown tooltip: writes the info's texts and places itself beside the anchor, on the
    /// side the info asks for.
    /// </summary>
    public class ToolTipView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private TextMeshProUGUI description;

        public void SetInfo(ToolTipInfo info)
        {
            title.text = info.Title;
            description.text = info.Description;

            RectTransform rectTransform = GetComponent<RectTransform>();
            rectTransform.pivot = GetPivot(info.Direction);
            rectTransform.position = info.Anchor.position + (Vector3)info.Offset;
        }

        /// <summary>
        /// The pivot is on the side facing the anchor: a tooltip opening to the top has its pivot at
        /// its bottom centre.
        /// </summary>
        private static Vector2 GetPivot(EDirection direction)
        {
            switch (direction)
            {
                case EDirection.TopRight: return new Vector2(0f, 0f);
                case EDirection.Right: return new Vector2(0f, 0.5f);
                case EDirection.BottomRight: return new Vector2(0f, 1f);
                case EDirection.Bottom: return new Vector2(0.5f, 1f);
                case EDirection.BottomLeft: return new Vector2(1f, 1f);
                case EDirection.Left: return new Vector2(1f, 0.5f);
                case EDirection.TopLeft: return new Vector2(1f, 0f);
                default: return new Vector2(0.5f, 0f);
            }
        }
    }
}

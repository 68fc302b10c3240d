/*
 * Nine anchors listed column by column: value / 3 is the column, value % 3 the row.
 */
namespace InControl {
    public enum TouchControlAnchor {
        TopLeft,
        CenterLeft,
        BottomLeft,
        TopCenter,
        Center,
        BottomCenter,
        TopRight,
        CenterRight,
        BottomRight
    }
}

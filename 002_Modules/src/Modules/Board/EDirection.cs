namespace Modules.Board
{
    /// <summary>
    /// The eight neighbours of a cell, clockwise from Top.
    /// </summary>
    public enum EDirection
    {
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        BottomLeft,
        Left,
        TopLeft
    }
}

using Modules.Board;
using UnityEngine;

namespace Modules.Screen
{
    /// <summary>
    /// What a tooltip shows and where: the translated title and description, the transform it is
    /// placed by, the side it opens towards and an offset from the anchor.
    /// </summary>
    public abstract class ToolTipInfo
    {
        protected ToolTipInfo(Transform anchor, EDirection direction, Vector2 offset)
        {
            Anchor = anchor;
            Direction = direction;
            Offset = offset;
        }

        public Transform Anchor { get; private set; }
        public EDirection Direction { get; private set; }
        public Vector2 Offset { get; private set; }

        public abstract string Title { get; }
        public abstract string Description { get; }
    }
}

// Stand-in for Unity's UnityEngine.UI.ScrollRect: holds its vertical scroll position.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private float m_VerticalNormalizedPosition;

        /// <summary>
        /// 0 is the bottom, 1 the top.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = value; }
        }
    }
}

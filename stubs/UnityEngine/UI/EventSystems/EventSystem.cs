// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current event system, the selected
// object, and whether the pointer is over UI (set by the device stand-in's clicks).
using System;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        [NonSerialized] private GameObject m_CurrentSelected;

        /// <summary>
        /// The UI object the pointer is over, null when it is over the world (set by DeviceEvents).
        /// </summary>
        internal static GameObject pointerOver;

        /// <summary>
        /// The event system enabled last, null when there is none.
        /// </summary>
        public static EventSystem current
        {
            get { return s_Current != null ? s_Current : null; }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            m_CurrentSelected = selected;
        }

        public bool IsPointerOverGameObject()
        {
            return pointerOver != null;
        }

        private void OnEnable()
        {
            s_Current = this;
        }

        private void OnDisable()
        {
            if (s_Current == this)
                s_Current = null;
        }
    }
}

// Stand-in for Unity's UnityEngine.EventSystems event data: BaseEventData and PointerEventData.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public EventSystem eventSystem { get; private set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position { get; set; }

        /// <summary>Pointer movement since the last event (drags).</summary>
        public Vector2 delta { get; set; }

        /// <summary>The object the pointer is over.</summary>
        public GameObject pointerEnter { get; set; }

        /// <summary>The object that got the press.</summary>
        public GameObject pointerPress { get; set; }
    }
}

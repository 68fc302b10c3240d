// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents: sends an event to the components of a
// GameObject that implement its handler interface.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler
        {
            get { return (handler, eventData) => handler.OnPointerEnter((PointerEventData)eventData); }
        }

        public static EventFunction<IPointerExitHandler> pointerExitHandler
        {
            get { return (handler, eventData) => handler.OnPointerExit((PointerEventData)eventData); }
        }

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return (handler, eventData) => handler.OnPointerClick((PointerEventData)eventData); }
        }

        public static EventFunction<IBeginDragHandler> beginDragHandler
        {
            get { return (handler, eventData) => handler.OnBeginDrag((PointerEventData)eventData); }
        }

        public static EventFunction<IDragHandler> dragHandler
        {
            get { return (handler, eventData) => handler.OnDrag((PointerEventData)eventData); }
        }

        public static EventFunction<IEndDragHandler> endDragHandler
        {
            get { return (handler, eventData) => handler.OnEndDrag((PointerEventData)eventData); }
        }

        public static EventFunction<ISubmitHandler> submitHandler
        {
            get { return (handler, eventData) => handler.OnSubmit(eventData); }
        }

        /// <summary>
        /// Calls functor on every enabled component of an active target that implements T.
        /// Returns whether one did.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = GetHandlers<T>(target);
            foreach (T handler in handlers)
                functor(handler, eventData);
            return handlers.Count > 0;
        }

        /// <summary>
        /// Executes on the first object from root up its parents that handles T, and returns it.
        /// </summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null)
                Execute(handler, eventData, callbackFunction);
            return handler;
        }

        /// <summary>
        /// The first object from root up its parents that handles T, or null.
        /// </summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (GetHandlers<T>(t.gameObject).Count > 0)
                    return t.gameObject;
            }
            return null;
        }

        private static List<T> GetHandlers<T>(GameObject target) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (target == null || !target.activeInHierarchy)
                return handlers;
            foreach (Component component in target.GetComponents<Component>())
            {
                Behaviour behaviour = component as Behaviour;
                if (component is T && (behaviour == null || behaviour.isActiveAndEnabled))
                    handlers.Add((T)(object)component);
            }
            return handlers;
        }
    }
}

// Stand-in for the player's devices and screen: the Player and tests hand it one device event a line.
//   click <path>   a pointer click on the active GameObject at that path ("Canvas/Panel/Button", as
//                  GameObject.Find; a segment after the first may be "Name#n", the n-th active child
//                  of that name, counted from 1 as show prints it; a plain Name is the first). A UI
//                  object (with a RectTransform, or under a Canvas) gets it
//                  through the EventSystem as a mouse gives it: pointer exit/enter where the hovered
//                  object changes, then a click on the first object up the hierarchy that handles it.
//                  A world object has the mouse pressed at its screen point (Camera.main) for the next
//                  frame, so that the game's own raycast selection finds it.
//   slide <path> <value>   a drag on the Slider at that path, as a mouse gives it: the pointer moves onto
//                  it and goes down, the slider's value is set (onValueChanged raised) as the drag
//                  moves it, then the pointer comes up (begin drag, drag, end drag). Nothing on a
//                  slider that is not interactable.
//   hover <path>   the pointer moves onto that UI object: pointer exit on the one it was over, pointer
//                  enter on this one; no click.
//   key <KeyCode>  the key is down for the next frame; key <KeyCode>+<KeyCode> holds both keys.
//   frames <n>     runs n frames.
//   show           prints Screen(): the active UI, each active GameObject under an enabled Canvas
//                  indented by depth, with its texts and the state of its controls; siblings that share
//                  a name get their index "#n" (from 1) after it, as a path names them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class DeviceEvents
    {
        public static void Handle(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string command = parts.Length > 0 ? parts[0] : "";
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            switch (command)
            {
                case "click":
                    Click(argument);
                    break;
                case "slide":
                    int space = argument.LastIndexOf(' ');
                    float value;
                    if (space > 0 && float.TryParse(argument.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        Slide(argument.Substring(0, space).Trim(), value);
                    else
                        Console.WriteLine("slide needs a path and a value: " + argument);
                    break;
                case "hover":
                    GameObject over = Find(argument);
                    if (over != null)
                        MovePointer(over, new PointerEventData(EventSystem.current));
                    else
                        Console.WriteLine("hover: no active GameObject at " + argument);
                    break;
                case "key":
                    List<KeyCode> keys = new List<KeyCode>();
                    foreach (string name in argument.Split('+'))
                    {
                        KeyCode key;
                        if (!Enum.TryParse(name.Trim(), true, out key))
                        {
                            Console.WriteLine("unknown key: " + name);
                            return;
                        }
                        keys.Add(key);
                    }
                    foreach (KeyCode key in keys)
                        Input.SimulateKeyDown(key);
                    break;
                case "frames":
                    int n;
                    if (int.TryParse(argument, out n))
                        EngineLoop.RunFrames(n);
                    else
                        Console.WriteLine("frames needs a number: " + argument);
                    break;
                case "show":
                    Console.Write(Screen());
                    break;
                default:
                    Console.WriteLine("unknown device event: " + line + " (click <path>, slide <path> <value>, hover <path>, key <KeyCode>[+<KeyCode>], frames <n>, show)");
                    break;
            }
        }

        /// <summary>
        /// The active GameObject at path, as GameObject.Find; a segment after the first may be "Name#n",
        /// the n-th active child of that name (from 1) under the object the segments before it name.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            int i = 1;
            while (i < parts.Length && parts[i].IndexOf('#') < 0)
                i++;
            GameObject go = GameObject.Find(string.Join("/", parts, 0, i));
            for (; go != null && i < parts.Length; i++)
            {
                string name = parts[i];
                int hash = name.LastIndexOf('#');
                int n;
                if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out n))
                    n = 1;
                else
                    name = name.Substring(0, hash);
                Transform found = null;
                foreach (Transform child in go.transform)
                {
                    if (child.gameObject.activeSelf && child.name == name && --n == 0)
                    {
                        found = child;
                        break;
                    }
                }
                go = found != null ? found.gameObject : null;
            }
            return go;
        }

        private static void Click(string path)
        {
            GameObject target = Find(path);
            if (target == null)
            {
                Console.WriteLine("click: no active GameObject at " + path);
                return;
            }
            if (target.GetComponent<RectTransform>() != null || target.GetComponentInParent<Canvas>() != null)
            {
                PointerEventData data = new PointerEventData(EventSystem.current);
                MovePointer(target, data);
                data.pointerPress = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
                if (data.pointerPress != null)
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
                return;
            }
            Camera camera = Camera.main;
            if (camera == null)
            {
                Console.WriteLine("click: no main camera to see " + path);
                return;
            }
            Vector3 point = target.transform.position;
            Collider collider = target.GetComponent<Collider>();
            if (collider != null)
                point = collider.bounds.center;
            MovePointer(null, new PointerEventData(EventSystem.current));
            Input.SimulateMouseDown(0, camera.WorldToScreenPoint(point));
        }

        private static void Slide(string path, float value)
        {
            GameObject target = Find(path);
            Slider slider = target != null ? target.GetComponent<Slider>() : null;
            if (slider == null)
            {
                Console.WriteLine("slide: no active Slider at " + path);
                return;
            }
            PointerEventData data = new PointerEventData(EventSystem.current);
            MovePointer(target, data);
            if (!slider.IsActive() || !slider.IsInteractable())
                return;
            // The slider is the drag's handler, as Unity's Slider is: the drag events stop at its object.
            data.pointerPress = target;
            ExecuteEvents.Execute(target, data, ExecuteEvents.beginDragHandler);
            slider.value = value;
            ExecuteEvents.Execute(target, data, ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.endDragHandler);
        }

        /// <summary>
        /// Moves the pointer onto target (null: off the UI). As in Unity, the objects it leaves get
        /// pointer exit and the objects it enters get pointer enter, up to their common parent.
        /// </summary>
        private static void MovePointer(GameObject target, PointerEventData data)
        {
            List<GameObject> left = Ancestry(EventSystem.pointerOver);
            List<GameObject> entered = Ancestry(target);
            foreach (GameObject go in left)
            {
                if (!entered.Contains(go))
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
            }
            EventSystem.pointerOver = target;
            data.pointerEnter = target;
            foreach (GameObject go in entered)
            {
                if (!left.Contains(go))
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
            }
        }

        private static List<GameObject> Ancestry(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                list.Add(t.gameObject);
            return list;
        }

        /// <summary>
        /// The screen: each active GameObject under an enabled Canvas, indented by depth, with its texts.
        /// </summary>
        public static string Screen()
        {
            StringBuilder screen = new StringBuilder();
            foreach (GameObject go in GameObject.AllLive())
            {
                if (go.transform.parent == null && go.activeInHierarchy)
                    Print(go, -1, "", screen);
            }
            return screen.ToString();
        }

        /// <summary>
        /// Prints go, with its index among siblings of its name, and its active children at depth;
        /// depth is -1 until the first Canvas.
        /// </summary>
        private static void Print(GameObject go, int depth, string index, StringBuilder screen)
        {
            Canvas canvas = go.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled)
                return;
            if (depth < 0 && canvas != null)
                depth = 0;
            if (depth >= 0)
            {
                screen.Append(' ', depth * 2).Append(go.name).Append(index).Append(Describe(go)).Append('\n');
                depth++;
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                    Print(child.gameObject, depth, Index(child), screen);
            }
        }

        /// <summary>
        /// "#n" when the active child shares its name with other active siblings: it is the n-th of
        /// them (from 1); else "".
        /// </summary>
        private static string Index(Transform child)
        {
            int n = 0, count = 0;
            foreach (Transform sibling in child.parent)
            {
                if (sibling.gameObject.activeSelf && sibling.name == child.name)
                {
                    count++;
                    if (sibling == child)
                        n = count;
                }
            }
            return count > 1 ? "#" + n : "";
        }

        private static string Describe(GameObject go)
        {
            StringBuilder text = new StringBuilder();
            foreach (Component component in go.GetComponents<Component>())
            {
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.enabled)
                    continue;
                if (component is Text)
                    text.Append(" \"").Append(((Text)component).text).Append('"');
                else if (component is TMP_Text)
                    text.Append(" \"").Append(((TMP_Text)component).text).Append('"');
                else if (component is Button)
                    text.Append(((Button)component).interactable ? " [button]" : " [button, not interactable]");
                else if (component is Toggle)
                    text.Append(((Toggle)component).isOn ? " [toggle on]" : " [toggle off]");
                else if (component is Slider)
                    text.Append(" [slider ").Append(((Slider)component).value.ToString(CultureInfo.InvariantCulture)).Append(']');
                else if (component is InputField)
                    text.Append(" [input \"").Append(((InputField)component).text).Append("\"]");
            }
            return text.ToString();
        }
    }
}

// Stand-in for the InControl gamepad plugin: the device list and the members of a device that the
// input module reads. No gamepad is ever attached, so the list stays empty.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// The attached gamepads.
    /// </summary>
    public static class InputManager
    {
        private static readonly ReadOnlyCollection<InputDevice> devices = new ReadOnlyCollection<InputDevice>(new List<InputDevice>());

        public static ReadOnlyCollection<InputDevice> Devices
        {
            get { return devices; }
        }
    }

    public partial class InputDevice
    {
        private readonly TwoAxisInputControl leftStick = new TwoAxisInputControl();
        private readonly TwoAxisInputControl rightStick = new TwoAxisInputControl();
        private readonly TwoAxisInputControl dPad = new TwoAxisInputControl();

        public TwoAxisInputControl LeftStick { get { return leftStick; } }

        public TwoAxisInputControl RightStick { get { return rightStick; } }

        public TwoAxisInputControl DPad { get { return dPad; } }

        /// <summary>
        /// A control that is never pressed.
        /// </summary>
        public InputControl GetControl(InputControlType controlType)
        {
            return new InputControl();
        }
    }

    public partial class InputControl
    {
        public bool WasPressed { get { return false; } }

        public bool IsPressed { get { return false; } }

        public bool WasReleased { get { return false; } }
    }

    /// <summary>
    /// A stick or pad: two axes, centered.
    /// </summary>
    public class TwoAxisInputControl
    {
        public Vector2 Value { get { return Vector2.zero; } }
    }
}

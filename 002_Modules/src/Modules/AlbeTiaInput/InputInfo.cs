/*
 * Immutable record of one input event: an EInputType plus a single payload, which is a KeyCode, an
 * axis value or an InControl control depending on which constructor is used.
 */
using Core.Enum;
using InControl;
using UnityEngine;

namespace Modules.AlbeTiaInput
{
    public class InputInfo
    {
        private readonly EInputType type;

        private readonly KeyCode key;

        private readonly Vector2 axisValue;

        private readonly InputControl inputControl;

        /// <summary>
        /// Payloads not passed to a constructor keep their defaults: KeyCode.None for the key,
        /// Vector2.zero for the axis value and null for the control. Readers must therefore go by
        /// which payload the event was built with.
        /// </summary>
        public InputInfo(EInputType type, KeyCode key)
        {
            this.type = type;
            this.key = key;
            axisValue = Vector2.zero;
        }

        public InputInfo(EInputType type, Vector2 axisValue)
        {
            this.type = type;
            this.axisValue = axisValue;
        }

        public InputInfo(EInputType type, InputControl inputControl)
        {
            this.type = type;
            this.inputControl = inputControl;
        }

        public EInputType Type
        {
            get { return type; }
        }

        public Vector2 AxisValue
        {
            get { return axisValue; }
        }

        public InputControl Control
        {
            get { return inputControl; }
        }

        public KeyCode Key
        {
            get { return key; }
        }
    }
}

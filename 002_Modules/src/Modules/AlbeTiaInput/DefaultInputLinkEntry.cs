/*
 * Serialized description of one default input binding. It holds a type tag from EinputLinkType
 * plus one field for each kind of source: a key code, a scroll wheel direction, an InControl
 * control type and an InControl axis. Every field is set in the inspector and exposed through a
 * read-only property.
 */
using InControl;
using UnityEngine;

namespace Modules.AlbeTiaInput
{
	[System.Serializable]
	public class DefaultInputLinkEntry
	{
		public enum EinputLinkType
		{
			keyboardMouse,
			ScrollWheel,
			InControl,
			InControlAxis
		}

		public enum EScrollWheelAxis
		{
			PositiveScrollWheel,
			NegativeScrollWheel
		}

		[SerializeField]
		private EinputLinkType entryType;

		[SerializeField]
		private KeyCode keyCode;

		[SerializeField]
		private EScrollWheelAxis scrollWheel;

		[SerializeField]
		private InputControlType controlType;

		[SerializeField]
		private InControlAxisInputLinkEntry.InControlAxis axisType;

		public KeyCode Code
		{
			get { return keyCode; }
		}

		public InputControlType ControlType
		{
			get { return controlType; }
		}

		public InControlAxisInputLinkEntry.InControlAxis AxisType
		{
			get { return axisType; }
		}

		public EinputLinkType EntryType
		{
			get { return entryType; }
		}

		public EScrollWheelAxis ScrollWheel
		{
			get { return scrollWheel; }
		}
	}
}

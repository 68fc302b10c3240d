using Core.Enum;
using InControl;
using UnityEngine;

namespace Modules.AlbeTiaInput
{
	/// <summary>
	/// A stick or pad of the gamepad whose index is the device id; in use while it is off center.
	/// </summary>
	public class InControlAxisInputLinkEntry : BaseInputLinkEntry
	{
		public enum InControlAxis
		{
			LeftStick,
			RightStick,
			DPad
		}

		private readonly InControlAxis axis;

		public InControlAxisInputLinkEntry(InControlAxis axis)
		{
			this.axis = axis;
		}

		public override InputInfo IsInputUsed(int deviceId)
		{
			if (deviceId < 0 || deviceId >= InputManager.Devices.Count)
			{
				return null;
			}

			var device = InputManager.Devices[deviceId];
			Vector2 value;

			switch (axis)
			{
				case InControlAxis.LeftStick:
					value = device.LeftStick.Value;
					break;
				case InControlAxis.RightStick:
					value = device.RightStick.Value;
					break;
				default:
					value = device.DPad.Value;
					break;
			}

			return value != Vector2.zero ? new InputInfo(EInputType.Axis, value) : null;
		}
	}
}

/*
 * Reports one gamepad button's state for an InputLink, ranking a fresh press above a hold above a
 * release.
 */
using Core.Enum;
using InControl;

namespace Modules.AlbeTiaInput
{
	/// <summary>
	/// A button of the gamepad whose index is the device id.
	/// </summary>
	public class InControlInputLinkEntry : BaseInputLinkEntry
	{
		private readonly InputControlType controlType;

		public InControlInputLinkEntry(InputControlType controlType)
		{
			this.controlType = controlType;
		}

		public override InputInfo IsInputUsed(int deviceId)
		{
			// An index out of range, negative included, yields null instead of throwing, as for an
			// idle button.
			if (deviceId < 0 || deviceId >= InputManager.Devices.Count)
			{
				return null;
			}

			var control = InputManager.Devices[deviceId].GetControl(controlType);

			// Checked first so the press frame reports KeyDown rather than KeyHold;
			// InputModule.IsInputUsed counts KeyUp as unused.
			if (control.WasPressed)
			{
				return new InputInfo(EInputType.KeyDown, control);
			}

			if (control.IsPressed)
			{
				return new InputInfo(EInputType.KeyHold, control);
			}

			if (control.WasReleased)
			{
				return new InputInfo(EInputType.KeyUp, control);
			}

			return null;
		}
	}
}

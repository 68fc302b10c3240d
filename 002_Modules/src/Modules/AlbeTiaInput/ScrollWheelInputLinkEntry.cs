using Core.Enum;
using UnityEngine;

namespace Modules.AlbeTiaInput
{
	/// <summary>
	/// One direction of the scroll wheel, read from the input axis the config names. Every device
	/// id reads it.
	/// </summary>
	public class ScrollWheelInputLinkEntry : BaseInputLinkEntry
	{
		private readonly string axisName;

		private readonly DefaultInputLinkEntry.EScrollWheelAxis direction;

		public ScrollWheelInputLinkEntry(string axisName, DefaultInputLinkEntry.EScrollWheelAxis direction)
		{
			this.axisName = axisName;
			this.direction = direction;
		}

		public override InputInfo IsInputUsed(int deviceId)
		{
			float value = Input.GetAxis(axisName);
			bool used = direction == DefaultInputLinkEntry.EScrollWheelAxis.PositiveScrollWheel ? value > 0f : value < 0f;

			return used ? new InputInfo(EInputType.Axis, new Vector2(0f, value)) : null;
		}
	}
}

/*
 * Defines the game's input action ids as static readonly fields, each built once from a string
 * matching its field name.
 */
using Core.DataTypes;

namespace Modules.AlbeTiaInput
{
	/// <summary>
	/// The input actions the game reads. Each id is the id of its group in InputModuleConfig and
	/// of its entry in InputTranslationsConfig.
	/// </summary>
	public static class InputRef
	{
		/// <summary>
		/// The string, not the field name, is the id: renaming a field keeps the same action, while
		/// editing the string changes which id it is.
		/// </summary>
		public static readonly InputActionId Action1 = new InputActionId("Action1");
		public static readonly InputActionId Action2 = new InputActionId("Action2");
		public static readonly InputActionId Action3 = new InputActionId("Action3");
		public static readonly InputActionId Action4 = new InputActionId("Action4");
		public static readonly InputActionId Action5 = new InputActionId("Action5");
		public static readonly InputActionId Action6 = new InputActionId("Action6");
		public static readonly InputActionId Action7 = new InputActionId("Action7");

		/// <summary>
		/// Item1 to Item5 are ids of their own, apart from Action1 to Action7 even where the
		/// numbers match.
		/// </summary>
		public static readonly InputActionId Item1 = new InputActionId("Item1");
		public static readonly InputActionId Item2 = new InputActionId("Item2");
		public static readonly InputActionId Item3 = new InputActionId("Item3");
		public static readonly InputActionId Item4 = new InputActionId("Item4");
		public static readonly InputActionId Item5 = new InputActionId("Item5");

		public static readonly InputActionId EndPhase = new InputActionId("EndPhase");
		public static readonly InputActionId Pause = new InputActionId("Pause");
		public static readonly InputActionId CancelSpell = new InputActionId("CancelSpell");

		/// <summary>
		/// Zoom, movement and rotation get one id per direction, so each direction can be read on
		/// its own.
		/// </summary>
		public static readonly InputActionId CameraZoomIn = new InputActionId("CameraZoomIn");
		public static readonly InputActionId CameraZoomOut = new InputActionId("CameraZoomOut");
		public static readonly InputActionId MoveCameraUp = new InputActionId("MoveCameraUp");
		public static readonly InputActionId MoveCameraDown = new InputActionId("MoveCameraDown");
		public static readonly InputActionId MoveCameraLeft = new InputActionId("MoveCameraLeft");
		public static readonly InputActionId MoveCameraRight = new InputActionId("MoveCameraRight");
		/// <summary>
		/// MoveCamera and CameraPan are ids of their own, apart from the four directional move ids
		/// above.
		/// </summary>
		public static readonly InputActionId MoveCamera = new InputActionId("MoveCamera");
		public static readonly InputActionId CameraPan = new InputActionId("CameraPan");
		public static readonly InputActionId RotateCameraLeft = new InputActionId("RotateCameraLeft");
		public static readonly InputActionId RotateCameraRight = new InputActionId("RotateCameraRight");
	}
}

/*
 * Button states with Pressed at 0, so a default ButtonState reads as Pressed.
 */
namespace XInputDotNetPure
{
	public enum ButtonState
	{
		Pressed = 0,
		Released = 1
	}
}

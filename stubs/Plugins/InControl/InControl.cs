// Stand-in for the InControl gamepad plugin: the types the game names, no more. No gamepad is
// ever attached, so none of them is ever made by the plugin.
namespace InControl
{
    /// <summary>
    /// A gamepad.
    /// </summary>
    public partial class InputDevice
    {
    }

    /// <summary>
    /// One control of a gamepad (a button, a stick axis).
    /// </summary>
    public partial class InputControl
    {
    }

    /// <summary>
    /// Which control of a gamepad a binding names; data holds it as a number.
    /// </summary>
    public enum InputControlType
    {
        None
    }

    /// <summary>
    /// What a binding listens to.
    /// </summary>
    public abstract class BindingSource
    {
    }

    public class BindingListenOptions
    {
    }
}

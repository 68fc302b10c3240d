/*
 * Broad device categories; Unknown is value 0, the default for unset fields.
 */
namespace InControl {
    public enum InputDeviceClass {
        Unknown,
        Keyboard,
        Mouse,
        Controller,
        Remote,
        FlightStick
    }
}

/*
 * Kinds of binding source; None is value 0 and the default.
 */
namespace InControl {
    public enum BindingSourceType {
        None,
        DeviceBindingSource,
        KeyBindingSource,
        MouseBindingSource,
        UnknownDeviceBindingSource
    }
}

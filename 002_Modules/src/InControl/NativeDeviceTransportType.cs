/*
 * Device connection kinds stored as ushort; Unknown is value 0 and the default.
 */
namespace InControl {
    public enum NativeDeviceTransportType : ushort {
        Unknown,
        USB,
        Bluetooth
    }
}

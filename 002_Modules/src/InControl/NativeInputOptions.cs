/*
 * Native input settings: a ushort update rate plus XInput and sleep-prevention switches.
 */
namespace InControl {
    public struct NativeInputOptions {
        public ushort updateRate;
        public bool enableXInput;
        public bool preventSleep;
    }
}

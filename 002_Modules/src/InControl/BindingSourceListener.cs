/*
 * Contract for listening for a new binding from one device, with a reset.
 */
namespace InControl {
    public interface BindingSourceListener {
        void Reset();

        BindingSource Listen( BindingListenOptions listenOptions, InputDevice device );
    }
}

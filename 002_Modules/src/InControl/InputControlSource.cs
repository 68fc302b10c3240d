/*
 * Reads one control from a device as a float value or a boolean state.
 */
namespace InControl {
    public interface InputControlSource {
        float GetValue( InputDevice inputDevice );

        bool GetState( InputDevice inputDevice );
    }
}

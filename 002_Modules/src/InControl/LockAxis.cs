/*
 * Axes a control can be locked to; None is value 0 and the default.
 */
namespace InControl {
    public enum LockAxis {
        None,
        Horizontal,
        Vertical
    }
}

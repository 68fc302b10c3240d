/*
 * Axes a drag may move on; Both is value 0 and the default.
 */
namespace InControl {
    public enum DragAxis {
        Both,
        Horizontal,
        Vertical
    }
}

/*
 * Two shapes for a touch sprite; Oval is value 0 and the default.
 */
namespace InControl {
    public enum TouchSpriteShape {
        Oval,
        Rectangle
    }
}

/*
 * Sources of a touch, from direct contact to stylus and mouse.
 */
namespace InControl {
    public enum TouchType {
        Direct,
        Indirect,
        Stylus,
        Mouse
    }
}

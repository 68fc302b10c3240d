/*
 * Whether touch sizes are in percent or pixels; Percent is the default.
 */
namespace InControl {
    public enum TouchUnitType {
        Percent,
        Pixels
    }
}

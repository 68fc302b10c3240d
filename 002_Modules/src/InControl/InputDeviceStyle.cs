/*
 * Controller and headset families from Xbox and PlayStation to Nintendo, Vive and Oculus; Unknown
 * is value 0, so an unset style reads as unknown.
 */
namespace InControl {
    public enum InputDeviceStyle {
        Unknown,
        Xbox360,
        XboxOne,
        PlayStation2,
        PlayStation3,
        PlayStation4,
        PlayStationVita,
        PlayStationMove,
        Ouya,
        Steam,
        AppleMFi,
        AmazonFireTV,
        NVIDIAShield,
        NintendoNES,
        NintendoSNES,
        Nintendo64,
        NintendoWii,
        NintendoWiiU,
        NintendoSwitch,
        Vive,
        Oculus
    }
}

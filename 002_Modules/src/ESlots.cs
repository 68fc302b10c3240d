/// <summary>
/// Slot values are distinct powers of two with NONE = 0, so they can be combined bitwise, for
/// example SLOT_0 | SLOT_2 = 5, although the enum has no Flags attribute.
/// </summary>
public enum ESlots
{
    NONE = 0,
    SLOT_0 = 1,
    SLOT_1 = 2,
    SLOT_2 = 4
}

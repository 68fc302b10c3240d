/// <summary>
/// Equipment slot kinds. NONE is -1, so MAIN_WEAPON is 0 and is the default value.
/// </summary>
public enum EEquipmentType
{
    NONE = -1,
    MAIN_WEAPON,
    SECONDARY_WEAPON,
    ARMOR,
    ACCESSORY
}

using System.Collections.Generic;

/// <summary>
/// The equipment of one type for a hero: the default item apart, the others in config order.
/// </summary>
public class ArmoryEquipmentPanelModel
{
    public List<ArmoryEquipmentModel> equipments;
    /// <summary>
    /// Null when the type has no default item.
    /// </summary>
    public ArmoryEquipmentModel defaultEquipment;
}

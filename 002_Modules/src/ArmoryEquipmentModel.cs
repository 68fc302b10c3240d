using Core.DataTypes;
using Core.Enum;

/// <summary>
/// One equipment item of a hero as the armory shows it. Texts are localization terms, except
/// rarity, which is already translated and colored.
/// </summary>
public class ArmoryEquipmentModel
{
    public EHero hero;
    public ItemId itemId;
    public IconId icon;
    public string itemName;
    public string itemDescription;
    public string rarity;
    public string enhancementLvlLocId;
    /// <summary>
    /// Term of the item's bonus description.
    /// </summary>
    public string powerType;
    public bool isEquipped;
    public bool isUnlocked;
    public bool isDefault;
    /// <summary>
    /// Null when the item needs nothing to be crafted.
    /// </summary>
    public Modules.Armory.Recipe recipe;
}

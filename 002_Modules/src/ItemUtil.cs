/*
 * Maps an item rarity to a localization term and a hex color, and combines the two into a colored
 * rich-text rarity label for display.
 */
using Core.Enum;
using I2.Loc;

public class ItemUtil
{
    /// <summary>
    /// Wraps the translated rarity name in a color tag. For Rare the result is
    /// "&lt;color=#0065fc&gt;", then the translation of the Rare term, then "&lt;/color&gt;".
    /// </summary>
    public static string GetItemRarityStringInColor(ERarity rarity)
    {
        return "<color=" + GetRarityColorHex(rarity) + ">" +
               LocalizationManager.GetTermTranslation(GetRarityLoc(rarity)) + "</color>";
    }

    public static string GetRarityLoc(ERarity rarity)
    {
        switch (rarity)
        {
            case ERarity.Common:
                return "ArmoryScreen/Collection/Rarity/Common_ID";
            case ERarity.Uncommon:
                return "ArmoryScreen/Collection/Rarity/Uncommon_ID";
            case ERarity.Rare:
                return "ArmoryScreen/Collection/Rarity/Rare_ID";
            case ERarity.VeryRare:
                return "ArmoryScreen/Collection/Rarity/VeryRare_ID";
            case ERarity.Legendary:
                return "ArmoryScreen/Collection/Rarity/Legendary_ID";
            // Rarity values other than the five listed get an empty term here and white from
            // GetRarityColorHex.
            default:
                return string.Empty;
        }
    }

    public static string GetRarityColorHex(ERarity rarity)
    {
        switch (rarity)
        {
            case ERarity.Common:
                return "#999999";
            case ERarity.Uncommon:
                return "#02ca32";
            case ERarity.Rare:
                return "#0065fc";
            case ERarity.VeryRare:
                return "#ba00ff";
            case ERarity.Legendary:
                return "#fd9800";
            default:
                return "#ffffff";
        }
    }
}

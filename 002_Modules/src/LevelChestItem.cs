/*
 * Fills one chest reward entry. It picks the upcoming or the current title term according to the
 * flag, replaces the [RARITY] placeholder with the translated name of the chest's rarity, and sets
 * the chest sprite.
 */
using Core.Enum;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class LevelChestItem : MonoBehaviour
{
    [SerializeField]
    private Image chestImage;
    [SerializeField]
    private TextMeshProUGUI chestDescription;
    
    public void Init(Sprite sprite, ERarity rarity, bool upcoming = false)
    {
        string locIdTitle = upcoming ? "MapScreen/LevelProgression/Popup/Chest_Upcoming_Reward_Title_ID" : "MapScreen/LevelProgression/Popup/Chest_Reward_Title_ID";
        string chestLocTitle = LocalizationManager.GetTermTranslation(locIdTitle);

        chestDescription.text = chestLocTitle.Replace("[RARITY]", LocalizationManager.GetTermTranslation(ItemUtil.GetRarityLoc(rarity)));
        chestImage.sprite = sprite;
    }
}

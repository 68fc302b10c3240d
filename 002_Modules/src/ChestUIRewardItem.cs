/*
 * Shows one chest reward: the icon gets the reward module's high-resolution sprite for the chest
 * rarity, and the text reads "x" plus the count, for example "x3".
 */
using Core.Enum;
using Core.Interface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChestUIRewardItem : MonoBehaviour
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private TextMeshProUGUI nbText;

    public void Init(ERarity chestRarity, int nb)
    {
        IRewardModule rewardModule = GameEngine.Module<IRewardModule>();
        icon.sprite = rewardModule.GetChestVisualConfig().GetHighResChestSprite(chestRarity);
        nbText.text = "x" + nb;
    }
}

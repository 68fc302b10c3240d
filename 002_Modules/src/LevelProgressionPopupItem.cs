/*
 * Builds one row of level rewards under a layout object. Init removes the previous entries,
 * creates a chest entry or a hero slot entry for each reward of those two types, and writes the
 * level number into the localized title. Rewards of any other type produce no entry.
 */
using Core.Interface;
using I2.Loc;
using Modules.Progression;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LevelProgressionPopupItem : MonoBehaviour
{
    [SerializeField]
    private GameObject heroSlotPrefab;
    [SerializeField]
    private GameObject chestPrefab;

    [SerializeField]
    private TextMeshProUGUI levelTitle;

    [SerializeField]
    private GameObject layout; //Contains all rewards loots

    [SerializeField]
    [LocId]
    private string titleLocId;

    public void Init(List<PlayerProgressionReward> rewards, int level, bool upcoming)
    {
        // Destroy takes effect at the end of the frame, so the old children are still under the
        // layout while the new ones are added.
        ClearItems();

        IRewardModule rewardModule = GameEngine.Module<IRewardModule>();

        //Instantiate displayer
        foreach (var reward in rewards)
        {
            if (reward.Type == PlayerProgressionReward.EProgressionRewardType.Chest)
            {
                GameObject clone = GameObject.Instantiate(chestPrefab);
                clone.transform.SetParent(layout.transform);
                // SetParent keeps the world transform by default, so scale and local position are
                // reset to place the clone inside the layout.
                clone.transform.localScale = Vector3.one;
                clone.transform.localPosition = Vector3.zero;

                LevelChestItem heroOffer = clone.GetComponent<LevelChestItem>();
                // The chest sprite is the high-resolution sprite for the reward's rarity.
                Sprite sprite = rewardModule.GetChestVisualConfig().GetHighResChestSprite(reward.ChestRarity);
                heroOffer.Init(sprite, reward.ChestRarity, upcoming);
            }

            else if (reward.Type == PlayerProgressionReward.EProgressionRewardType.HeroSlot)
            {
                //Only one hero (because heroslot any)
                GameObject clone = GameObject.Instantiate(heroSlotPrefab);
                clone.transform.SetParent(layout.transform);
                clone.transform.localScale = Vector3.one;
                clone.transform.localPosition = Vector3.zero;

                //Loot
                LevelHeroSlotItem heroOffer = clone.GetComponent<LevelHeroSlotItem>();
                heroOffer.Init(upcoming);
            }
        }

        IPlayerProgression playerProgression = GameEngine.Module<IProgressionModule>().PlayerProgression;
        string levelTitleLoc = LocalizationManager.GetTermTranslation(titleLocId);
        // For example, at level 7 the [LEVEL_NUMBER] placeholder in the translated title becomes
        // 7.
        levelTitle.text = levelTitleLoc.Replace("[LEVEL_NUMBER]", level.ToString());
    }

    void ClearItems()
    {
        foreach (Transform item in layout.transform)
        {
            if (item != null)
            {
                GameObject.Destroy(item.gameObject);
            }
        }
    }
}

/*
 * Sets up one reward entry, showing either the chest sprite for its rarity or the hero-slot
 * unlock, and hides the other group.
 */
using Core.Enum;
using Core.Interface;
using Modules.Progression;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpReward : MonoBehaviour {
    [SerializeField] GameObject chestParent;
    [SerializeField] GameObject heroUnlockParent;
    [SerializeField] Image chestImage;

    public void Init(PlayerProgressionReward reward) {
        // Reward types other than Chest and HeroSlot match no case and leave both groups as they
        // were.
        switch (reward.Type) {
            case PlayerProgressionReward.EProgressionRewardType.Chest:
                InitChestUnlocked(reward.ChestRarity);
                break;
            case PlayerProgressionReward.EProgressionRewardType.HeroSlot:
                InitHeroSlotUnlocked();
                break;
        }
    }

    private void InitHeroSlotUnlocked() {
        chestParent.SetActive(false);
        heroUnlockParent.SetActive(true);
    }

    private void InitChestUnlocked(ERarity chestRarity) {
        chestParent.SetActive(true);
        heroUnlockParent.SetActive(false);
        // Uses the chest visual config's regular sprite for the rarity, not the high-res one that
        // LevelUpPanel uses.
        chestImage.sprite = GameEngine.Module<IRewardModule>().GetChestVisualConfig().GetChestSprite(chestRarity);
    }
}

/*
 * Fills the level progression popup with two reward rows. The first holds the rewards of the level
 * right after the player's current level. The second holds the rewards of the next significant
 * reward level and is marked as upcoming.
 */
using Core.Enum;
using Core.Interface;
using Modules.Progression;
using System.Collections.Generic;
using UnityEngine;

public class LevelProgressionPopup : MonoBehaviour
{
    [System.Serializable]
    public class ChestRaritySprite
    {
        public ERarity rarity;
        public Sprite sprite;
    }

    [SerializeField]
    private LevelProgressionPopupItem nextLevelItem;
    [SerializeField]
    private LevelProgressionPopupItem nextSignificativeLevelItem;

    public void Init()
    {
        IPlayerProgression playerProgression = GameEngine.Module<IProgressionModule>().PlayerProgression;
        //Next level
        int nextLevel = playerProgression.Level + 1; //reward next level
        List<PlayerProgressionReward> nextLevelRewards = playerProgression.GetLevelRewards(nextLevel);
        nextLevelItem.Init(nextLevelRewards, nextLevel, false);

        //Next significative reward
        int nextSignificativeLevel = playerProgression.GetNextSignificativeRewardLevel(nextLevel + 1);
        List<PlayerProgressionReward> significativeNextLevelRewards = playerProgression.GetLevelRewards(nextSignificativeLevel);
        nextSignificativeLevelItem.Init(significativeNextLevelRewards, nextSignificativeLevel, true);
    }
}

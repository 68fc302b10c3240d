/*
 * Describes one level-up reward, either a chest of some rarity or a hero slot;
 * PlayerProgression.GetLevelRewards builds lists of these.
 */
using Core.Enum;

namespace Modules.Progression
{
    public class PlayerProgressionReward
    {
        public enum EProgressionRewardType
        {
            Chest,
            HeroSlot
        }

        private EProgressionRewardType type;
        private ERarity chestRarity;

        public PlayerProgressionReward(ERarity chestRarity)
        {
            type = EProgressionRewardType.Chest;
            this.chestRarity = chestRarity;
        }

        /// <summary>
        /// Used for HeroSlot rewards, where chestRarity keeps its enum default.
        /// </summary>
        public PlayerProgressionReward(EProgressionRewardType type)
        {
            this.type = type;
        }

        public ERarity ChestRarity => chestRarity;
        public EProgressionRewardType Type => type;

    }

}

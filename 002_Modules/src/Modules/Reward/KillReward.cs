/*
 * Serializable kill reward holding a reward id, chest rarities, experience, gold and an item loot
 * table asset, all exposed through getters.
 */
using System;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using UnityEngine;

namespace Modules.Reward
{
    [Serializable]
    public class KillReward
    {
        [SerializeField]
        private RewardId id;
        [SerializeField] 
        private List<ERarity> chestRarity;
        [SerializeField]
        private int exp;
        [SerializeField]
        private int gold;
        [SerializeField]
        private ItemProbabilityTable itemLootTable;

        public RewardId Id
        {
            get { return id; }
        }

        public List<ERarity> ChestRarity
        {
            // Returns the serialized list itself, not a copy, so changes made by a caller alter
            // the reward data.
            get { return chestRarity; }
        }

        public int Exp
        {
            get { return exp; }
        }

        public int Gold
        {
            get { return gold; }
        }

        public ItemProbabilityTable LootTable
        {
            // The table asset is shared by reference, so any reward pointing at it sees the same
            // weights.
            get { return itemLootTable; }
        }
    }
}

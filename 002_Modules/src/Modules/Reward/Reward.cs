/*
 * Reward data set in the inspector: an id, a list of chest rarities, an experience amount and a
 * gold amount. Each value is exposed through a read-only property, and nothing here computes
 * values.
 */
using Core.DataTypes;
using Core.Enum;
using UnityEngine;

namespace Modules.Reward
{
    public class Reward : MonoBehaviour
    {
        [SerializeField]
        private RewardId id;

        [SerializeField]
        private System.Collections.Generic.List<ERarity> chestRarity;

        [SerializeField]
        private int exp;

        [SerializeField]
        private int gold;

        public RewardId Id { get { return id; } }
        public System.Collections.Generic.List<ERarity> ChestRarity { get { return chestRarity; } }
        public int Exp { get { return exp; } }
        public int Gold { get { return gold; } }
    }
}

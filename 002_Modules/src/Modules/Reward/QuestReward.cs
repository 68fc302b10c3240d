/*
 * Holds a quest's reward values as private serialized fields, set in the Unity inspector, and
 * exposes them only through read-only properties.
 */
using Core.Enum;
using UnityEngine;

namespace Modules.Reward
{
    public class QuestReward : MonoBehaviour
    {
        /// <summary>
        /// No code here writes any field, so the values come from scene or prefab data.
        /// </summary>
        [SerializeField] private EDifficulty difficulty;

        /// <summary>
        /// No range check here, so a negative inspector value passes through Gold unchanged.
        /// </summary>
        [SerializeField] private int        gold;
        [SerializeField] private int        exp;

        /// <summary>
        /// The count and rarity are not tied together, so a count of zero still keeps its rarity.
        /// </summary>
        [SerializeField] private int        chestCount;
        [SerializeField] private ERarity    chestRarity;

        //==============================================================================================================
        public int           Exp                  => exp;

        //--------------------------------------------------------------------------------------------------------------
        public int           Gold                 => gold;
        
        //--------------------------------------------------------------------------------------------------------------
        public int           ChestCount           => chestCount;
        
        //--------------------------------------------------------------------------------------------------------------
        public ERarity       ChestRarity          => chestRarity;

        //--------------------------------------------------------------------------------------------------------------
        public EDifficulty   Difficulty           => difficulty;
        
        //--------------------------------------------------------------------------------------------------------------
    }
}

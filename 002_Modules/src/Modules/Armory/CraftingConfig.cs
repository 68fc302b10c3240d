using System.Collections.Generic;
using Core.Enum;
using UnityEngine;

namespace Modules.Armory
{
    /// <summary>
    /// The gold costs of crafting: for each rarity, the success chances the player can pick, each
    /// with its cost, from the lowest chance up.
    /// </summary>
    [System.Serializable]
    public class CraftingConfig
    {
        /// <summary>
        /// The chance at which a craft cannot fail; its cost is the one the armory charges.
        /// </summary>
        [SerializeField] private int autoSuccesPercent = 100;

        [SerializeField] private List<RarityCosts> rarityCosts = new List<RarityCosts>();

        public int AutoSuccesPercent { get { return autoSuccesPercent; } }

        /// <summary>
        /// Null when the rarity has no cost at exactly this percent.
        /// </summary>
        public CraftingCost GetCostForPercent(ERarity rarity, int percent)
        {
            return GetCosts(rarity).Find(x => x.Percent == percent);
        }

        /// <summary>
        /// The lowest chance of the rarity, or null when it has none.
        /// </summary>
        public CraftingCost GetFirstCost(ERarity rarity)
        {
            List<CraftingCost> costs = GetCosts(rarity);
            return costs.Count > 0 ? costs[0] : null;
        }

        /// <summary>
        /// The next lower chance, or null at the first one.
        /// </summary>
        public CraftingCost GetPreviousCost(ERarity rarity, CraftingCost cost)
        {
            List<CraftingCost> costs = GetCosts(rarity);
            int index = costs.IndexOf(cost);
            return index > 0 ? costs[index - 1] : null;
        }

        /// <summary>
        /// The next higher chance, or null at the last one.
        /// </summary>
        public CraftingCost GetNextCost(ERarity rarity, CraftingCost cost)
        {
            List<CraftingCost> costs = GetCosts(rarity);
            int index = costs.IndexOf(cost);
            return index >= 0 && index < costs.Count - 1 ? costs[index + 1] : null;
        }

        private List<CraftingCost> GetCosts(ERarity rarity)
        {
            RarityCosts entry = rarityCosts.Find(x => x.Rarity == rarity);
            return entry != null ? entry.Costs : new List<CraftingCost>();
        }

        [System.Serializable]
        private class RarityCosts
        {
            [SerializeField] private ERarity rarity;

            [SerializeField] private List<CraftingCost> costs = new List<CraftingCost>();

            public ERarity Rarity { get { return rarity; } }

            public List<CraftingCost> Costs { get { return costs; } }
        }
    }
}

using UnityEngine;

namespace Modules.Armory
{
    /// <summary>
    /// The gold paid to craft at one success chance, in percent.
    /// </summary>
    [System.Serializable]
    public class CraftingCost
    {
        [SerializeField] private int percent;

        [SerializeField] private int cost;

        public int Percent { get { return percent; } }

        public int Cost { get { return cost; } }
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace Modules.Inventory
{
    /// <summary>
    /// The hero packs the game knows, in the order their unlocks are shown.
    /// </summary>
    [System.Serializable]
    public class HeroPackSystemConfig
    {
        [SerializeField] private List<HeroPackEntry> packs = new List<HeroPackEntry>();

        public List<HeroPackEntry> Packs { get { return packs; } }
    }
}

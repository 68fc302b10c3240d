using System.Collections.Generic;
using Core.DataTypes;
using UnityEngine;

namespace Modules.Save
{
    /// <summary>
    /// Hero pack part of a slot: the packs already unlocked in this slot.
    /// </summary>
    [System.Serializable]
    public class HeroPackSave : SaveData
    {
        [SerializeField]
        private List<GenericId> unlockedPacks = new List<GenericId>();

        public bool IsUnlocked(GenericId packId)
        {
            return unlockedPacks.Contains(packId);
        }

        /// <summary>
        /// A pack already unlocked is not listed twice.
        /// </summary>
        public void Unlock(GenericId packId)
        {
            if (!unlockedPacks.Contains(packId))
            {
                unlockedPacks.Add(packId);
                DataHasChanged();
            }
        }
    }
}

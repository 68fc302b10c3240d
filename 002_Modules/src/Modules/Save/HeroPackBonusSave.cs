using System.Collections.Generic;
using Core.DataTypes;
using UnityEngine;

namespace Modules.Save
{
    /// <summary>
    /// Hero pack part of the game save, shared by every slot: the packs whose bonus the player
    /// turned on in the options.
    /// </summary>
    [System.Serializable]
    public class HeroPackBonusSave : SaveData
    {
        [SerializeField]
        private List<GenericId> activePacks = new List<GenericId>();

        public bool IsActive(GenericId packId)
        {
            return activePacks.Contains(packId);
        }

        /// <summary>
        /// Reports a change only when the state really changes.
        /// </summary>
        public void SetActive(GenericId packId, bool isActive)
        {
            if (isActive == activePacks.Contains(packId))
            {
                return;
            }
            if (isActive)
            {
                activePacks.Add(packId);
            }
            else
            {
                activePacks.Remove(packId);
            }
            DataHasChanged();
        }
    }
}

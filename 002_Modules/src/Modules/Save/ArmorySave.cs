using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Modules.Armory;
using UnityEngine;

namespace Modules.Save
{
    /// <summary>
    /// Armory part of a slot: the unlocked and equipped items of each hero, as lists because a
    /// dictionary is not serialized.
    /// </summary>
    [System.Serializable]
    public class ArmorySave : SaveData
    {
        [SerializeField]
        private List<HeroEquipmentSave> heroesEquipment = new List<HeroEquipmentSave>();

        /// <summary>
        /// A new dictionary of new HeroEquipment each call; heroes never saved are missing from it.
        /// </summary>
        public Dictionary<EHero, HeroEquipment> LoadEquipment()
        {
            Dictionary<EHero, HeroEquipment> equipment = new Dictionary<EHero, HeroEquipment>();
            foreach (HeroEquipmentSave heroSave in heroesEquipment)
            {
                equipment[heroSave.Hero] = new HeroEquipment(heroSave.Unlocked, heroSave.Equipped);
            }
            return equipment;
        }

        /// <summary>
        /// Replaces everything saved with the given heroes.
        /// </summary>
        public void SaveEquipment(Dictionary<EHero, HeroEquipment> equipment)
        {
            heroesEquipment.Clear();
            foreach (KeyValuePair<EHero, HeroEquipment> pair in equipment)
            {
                heroesEquipment.Add(new HeroEquipmentSave(pair.Key, pair.Value.GetAllUnlocked(), pair.Value.GetAllEquipped()));
            }
            DataHasChanged();
        }

        [System.Serializable]
        private class HeroEquipmentSave
        {
            [SerializeField]
            private EHero hero;
            [SerializeField]
            private List<ItemId> unlocked = new List<ItemId>();
            [SerializeField]
            private List<ItemId> equipped = new List<ItemId>();

            public HeroEquipmentSave()
            {
            }

            public HeroEquipmentSave(EHero hero, List<ItemId> unlocked, List<ItemId> equipped)
            {
                this.hero = hero;
                this.unlocked = unlocked;
                this.equipped = equipped;
            }

            public EHero Hero { get { return hero; } }
            public List<ItemId> Unlocked { get { return unlocked; } }
            public List<ItemId> Equipped { get { return equipped; } }
        }
    }
}

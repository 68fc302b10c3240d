/*
 * Per-hero armory data: the hero, its default equipped items and its full equipment list, grouped
 * per category.
 */
using System.Collections.Generic;
using Core.Enum;
using UnityEngine;

namespace Modules.Armory
{
    public class ArmoryHeroConfig : ScriptableObject
    {
        [SerializeField] private EHero hero;

        [SerializeField] private List<EquipmentPerCategory> defaultEquipped;

        [SerializeField] private List<EquipmentPerCategory> equipment;

        public EHero Hero
        {
            get { return hero; }
        }

        public List<EquipmentPerCategory> DefaultEquipped
        {
            // Both list getters return a new list on each call, so callers can add or remove
            // entries without touching the serialized list; the elements themselves are shared.
            get { return new List<EquipmentPerCategory>(defaultEquipped); }
        }

        public List<EquipmentPerCategory> Equipment
        {
            get { return new List<EquipmentPerCategory>(equipment); }
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace Modules.Armory
{
    /// <summary>
    /// The equipment of one type for a hero, in the order the armory lists it, weakest first.
    /// </summary>
    [System.Serializable]
    public class EquipmentPerCategory
    {
        [SerializeField] private EEquipmentType equipmentType;

        [SerializeField] private List<EquipmentData> equipmentData = new List<EquipmentData>();

        public EEquipmentType EquipmentType { get { return equipmentType; } }

        public List<EquipmentData> EquipmentData { get { return equipmentData; } }
    }
}

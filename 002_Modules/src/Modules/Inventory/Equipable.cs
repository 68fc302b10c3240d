/*
 * Item behaviour that adds an inspector-set EEquipableItemType value to BaseItemBehaviour, exposed
 * read-only through EquipableType.
 */
using UnityEngine;
using Core.DataTypes;
using Core.Enum;
using Modules.Armory;
using Core.Interface;

namespace Modules.Inventory
{
    public class Equipable : BaseItemBehaviour
    {
        [SerializeField]
        private EEquipableItemType equipableType;
        public EEquipableItemType EquipableType { get { return this.equipableType; } }
    }
}

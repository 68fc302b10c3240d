/*
 * Item behaviour carrying an inspector-set hpQuantity field; it overrides nothing from
 * BaseItemBehaviour.
 */
using UnityEngine;
using Core.DataTypes;
using Core.Enum;

namespace Modules.Inventory
{
    public class HealOwner : BaseItemBehaviour
    {
        [SerializeField]
        private int hpQuantity;

        public HealOwner()
        {
            
        }
    }
}

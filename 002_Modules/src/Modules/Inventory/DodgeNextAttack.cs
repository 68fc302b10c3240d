/*
 * Item behaviour subclass declaring just an empty public constructor, nothing else.
 */
using UnityEngine;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;

namespace Modules.Inventory
{
    public class DodgeNextAttack : BaseItemBehaviour
    {
        public DodgeNextAttack()
        {

        }
    }
}

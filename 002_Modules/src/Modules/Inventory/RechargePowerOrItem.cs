/*
 * Item behaviour type that declares no members beyond BaseItemBehaviour.
 */
using Modules.AttackSpell;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.Inventory
{
    public class RechargePowerOrItem : BaseItemBehaviour
    {
    }
}

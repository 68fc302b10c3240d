using Modules.Interactables;
using Modules.AttackSpell;
using Core.DataTypes;
using Core.Interface;
using Core.Manager;
using UnityEngine;

namespace Modules.Inventory
{
    /// <summary>
    /// Empty behaviour type; the class exists only as a marker.
    /// </summary>
    public class RechargePowerOrItem : BaseItemBehaviour
    {
    }
}

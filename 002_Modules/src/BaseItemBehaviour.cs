/*
 * Unity component base for item behaviours, with an inspector-set instant-use flag and an
 * overridable Use hook.
 */
using Core.DataTypes;
using UnityEngine;

public class BaseItemBehaviour : MonoBehaviour
{
    [SerializeField]
    private bool isInstantUse;
    public bool IsInstantUse { get { return this.isInstantUse; } }

    public virtual void Use(InventoryId inventoryId)
    {

    }
}

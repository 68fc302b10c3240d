/*
 * Subclass of BaseItemBehaviour whose only member is an empty constructor.
 */
using UnityEngine;
using Core.DataTypes;
using Core.Enum;

namespace Modules.Inventory
{
    public class DiscardAfterUse : BaseItemBehaviour
    {
        public DiscardAfterUse()
        {

        }
    }
}

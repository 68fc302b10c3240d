
/*
 * Item behaviour subtype whose class body adds nothing to BaseItemBehaviour.
 */
namespace Modules.Inventory
{
    public class RevealAllTrapsOnOwnerTile : BaseItemBehaviour
    {
    }
}

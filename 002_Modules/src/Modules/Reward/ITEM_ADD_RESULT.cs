/*
 * Two outcomes of adding an item: it was added, or there was no space; ItemAdded is 0 and so the
 * default.
 */
namespace Modules.Reward
{
    public enum ITEM_ADD_RESULT
    {
        ItemAdded,
        NoSpace
    }
}

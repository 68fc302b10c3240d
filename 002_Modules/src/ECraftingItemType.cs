/// <summary>
/// Crafting item kinds. NONE is -1, so GEM is 0 and is also the default value.
/// </summary>
public enum ECraftingItemType
{
    NONE = -1,

    GEM,

    LEATHER,
    
    METAL,
    
    WOOD
}

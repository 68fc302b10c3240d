/// <summary>
/// Interaction kinds. NONE is declared last, so it is 4, and the default zero is OPEN_CHEST.
/// </summary>
public enum EInteractableActionType
{
    OPEN_CHEST,
    DISARM_TRAP,
    ACTIVATE_QUEST_ITEM,
    COLLECT,
    NONE
}

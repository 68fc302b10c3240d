/// <summary>
/// Immutable pairing of an action name with its EInteractableActionType, both set once in the
/// constructor and exposed only through read-only properties.
/// </summary>
public class InteractableAction 
{
    private string actionName;
    private EInteractableActionType type;

    public InteractableAction(string actionName, EInteractableActionType type)
    {
        this.actionName = actionName;
        this.type = type;
    }

    public string ActionName 
    {
        get
        {
            return actionName;
        }
    }

    public EInteractableActionType Type 
    {
        get
        {
            return type;
        }
    }
}

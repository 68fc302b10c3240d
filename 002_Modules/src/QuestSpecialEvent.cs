/*
 * Base component for quest special events, whose ActivateEvent and Dispose hooks do nothing until
 * a subclass overrides them.
 */
using UnityEngine;

public class QuestSpecialEvent : MonoBehaviour
{
    public virtual void ActivateEvent()
    {
        
    }

    public virtual void Dispose()
    {
        
    }
}

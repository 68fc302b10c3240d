/*
 * Interaction contract: list the actions a source entity can take, then run one of them as a
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Interface;

public interface IInteractable
{
    List<InteractableAction> GetAvailableActions(IEntity source);
    IEnumerator ApplyInteraction(InteractableAction action, IEntity source);
}

/*
 * Forwards Unity pointer enter and exit on this object as parameterless events; both start with
 * no-op handlers, so raising never hits null.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class CraftButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public event Action OnPointerEnterEvent = () => { };
    public event Action OnPointerExitEvent = () => { };

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnPointerEnterEvent();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnPointerExitEvent();
    }
}

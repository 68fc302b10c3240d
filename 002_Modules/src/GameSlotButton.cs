/*
 * Relays a click to listeners by passing itself along, so subscribers can read the slot index set
 * in the inspector.
 */
using System;
using UnityEngine;

public class GameSlotButton :MonoBehaviour
{
    [SerializeField] private int index;

    public event Action<GameSlotButton> OnSlotButtonClickEvent = delegate { };
    
    public void OnSlotClick()
    {
        OnSlotButtonClickEvent.Invoke(this);
    }

    public int Index
    {
        get { return index; }
    }
}

/*
 * Turns the EventSystem's begin-drag, drag and end-drag callbacks on this object into
 * parameterless events. Each event is raised only when it has subscribers. VideoPanel uses the
 * drag-end event to apply a resolution.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SliderDragEvents : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	public delegate void OnSliderDragBeginHandler();
    public event OnSliderDragBeginHandler OnSliderDragBegin;

	public delegate void OnSliderDragEndHandler();
    public event OnSliderDragEndHandler OnSliderDragEnd;
	
	public delegate void OnSliderDragHandler();
    public event OnSliderDragHandler OnSliderDrag;

    public void OnBeginDrag(PointerEventData eventData)
    {
		if (OnSliderDragBegin != null) OnSliderDragBegin();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (OnSliderDrag != null) OnSliderDrag();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (OnSliderDragEnd != null) OnSliderDragEnd();
    }
}

/*
 * Shows the tooltip object while the pointer is over this element and hides it when the pointer
 * leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomizeTooltipDisplayer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private GameObject tooltip;

    public void OnPointerEnter(PointerEventData eventData)
    {
        tooltip.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        tooltip.SetActive(false);
    }
}

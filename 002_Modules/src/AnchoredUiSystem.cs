/*
 * Spawns AnchoredUiItem instances from a prefab, parents them under either the front anchor or
 * this object, and keeps them in a list. Every frame, Update asks each listed item to reposition
 * itself over its world point. Items are destroyed either one at a time through
 * RemoveAnchoredUiItem or all together by Dispose.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnchoredUiSystem : MonoBehaviour
{
    [SerializeField] private GameObject itemPrefab;
    [SerializeField] private RectTransform frontAnchor;

    /// <summary>
    /// Only items in this list are repositioned each frame.
    /// </summary>
    private List<AnchoredUiItem> displayedItems = new List<AnchoredUiItem>();

    public void Dispose()
    {
        foreach(AnchoredUiItem item in displayedItems)
        {
            Destroy(item.gameObject);
        }

        // The list reference itself is dropped after the items are destroyed.
        displayedItems = null;
    }

    public AnchoredUiItem AddAnchoredUiItem(Sprite spriteToDisplay, Transform anchor, bool useFrontAnchor)
    {
        GameObject itemObject = Instantiate(itemPrefab);
        AnchoredUiItem item = itemObject.GetComponent<AnchoredUiItem>();

        // useFrontAnchor picks the HUD parent; false parents the item under this system's own
        // transform.
        item.Init(anchor, spriteToDisplay, useFrontAnchor ? frontAnchor : transform);

        displayedItems.Add(item);
        return item;
    }

    public AnchoredUiItem AddAnchoredUiItem(RectTransform uiToDisplay, Transform anchor, bool useFrontAnchor)
    {
        GameObject itemObject = Instantiate(itemPrefab);
        AnchoredUiItem item = itemObject.GetComponent<AnchoredUiItem>();

        item.Init(anchor, uiToDisplay, useFrontAnchor ? frontAnchor : transform);

        displayedItems.Add(item);
        return item;
    }

    public AnchoredUiItem AddAnchoredUiItem(RectTransform uiToDisplay, Vector3 position, bool useFrontAnchor)
    {
        GameObject itemObject = Instantiate(itemPrefab);
        AnchoredUiItem item = itemObject.GetComponent<AnchoredUiItem>();

        item.Init(position, uiToDisplay, useFrontAnchor ? frontAnchor : transform);

        displayedItems.Add(item);
        return item;
    }

    public void RemoveAnchoredUiItem(AnchoredUiItem item)
    {
        // The item leaves the list before its GameObject is destroyed, so Update stops touching
        // it.
        displayedItems.Remove(item);
        Destroy(item.gameObject);
    }

    private void Update()
    {
        foreach ( AnchoredUiItem item in displayedItems )
        {
            item.UpdatePosition();
        }
    }
}

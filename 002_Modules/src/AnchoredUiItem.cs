/*
 * Pins a HUD element to a point in the world. An Init overload records how to read the anchor
 * point and reparents the item under a HUD anchor. It then shows either a sprite or a
 * RectTransform placed inside it. UpdatePosition projects that point through the camera and screen
 * modules into viewport space and moves the item's anchors there.
 */
using Core.Interface;
using System;
using UnityEngine;
using UnityEngine.UI;

public class AnchoredUiItem : MonoBehaviour
{
    [SerializeField]
    private Image displayImage;

    private RectTransform cachedTransform;
    private ICameraModule cameraModule;
    private IScreenModule screenModule;

    private Func<Vector3> getAnchorPosition;

    void Awake()
    {
        cachedTransform = GetComponent<RectTransform>();
    }

    public void Init(Transform anchor, Sprite sprite, Transform hudAnchor)
    {
        // The lambda reads anchor.position on every call, so the item follows the transform as it
        // moves.
        getAnchorPosition = new Func<Vector3>(() => { return anchor.position; });
        cameraModule = GameEngine.Module<ICameraModule>();
        screenModule = GameEngine.Module<IScreenModule>();

        displayImage.sprite = sprite;
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position.
        transform.SetParent(hudAnchor, false);
    }

    public void Init(Transform anchor, RectTransform uiToDisplay, Transform hudAnchor)
    {
        getAnchorPosition = new Func<Vector3>(() => { return anchor.position; });
        cameraModule = GameEngine.Module<ICameraModule>();
        screenModule = GameEngine.Module<IScreenModule>();

        // Only the supplied UI is shown, so the built-in image is switched off; the UI is centred
        // on the item at unit scale.
        displayImage.enabled = false;

        transform.SetParent(hudAnchor, false);
        uiToDisplay.SetParent(transform);
        uiToDisplay.localScale = Vector3.one;
        uiToDisplay.anchoredPosition3D = Vector3.zero;
    }

    public void Init(Vector3 position, RectTransform uiToDisplay, Transform hudAnchor)
    {
        // The position is captured once, so this item stays over a fixed world point.
        getAnchorPosition = new Func<Vector3>(() => { return position; });
        cameraModule = GameEngine.Module<ICameraModule>();
        screenModule = GameEngine.Module<IScreenModule>();

        displayImage.enabled = false;

        transform.SetParent(hudAnchor, false);
        uiToDisplay.SetParent(transform);
        uiToDisplay.localScale = Vector3.one;
        uiToDisplay.anchoredPosition3D = Vector3.zero;
    }

    public void UpdatePosition()
    {
        // Until an Init call has run there is nothing to track, and the method does nothing.
        if ( getAnchorPosition == null )
            return;

        Vector3 worldPosition = cameraModule.WorldToScreenPoint(getAnchorPosition());
        worldPosition = screenModule.ScreenToViewportPoint(worldPosition);
        // Viewport y is flipped, so 0.25 becomes an anchor y of 0.75.
        worldPosition.y = 1f - worldPosition.y;

        // Setting min and max anchors to the same point and zeroing the offset places the item's
        // pivot exactly on it.
        cachedTransform.anchorMin = worldPosition;
        cachedTransform.anchorMax = worldPosition;
        cachedTransform.anchoredPosition3D = Vector3.zero;
    }
}

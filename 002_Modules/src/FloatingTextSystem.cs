using System.Collections.Generic;
using Core.Interface;
using UnityEngine;

/// <summary>
/// Rising HUD texts over world positions. Texts play one after another: the next one starts when
/// the previous has risen past its own height, or when its duration runs out before that; each is
/// destroyed when its duration runs out.
/// </summary>
public class FloatingTextSystem : MonoBehaviour
{
    [SerializeField]
    private GameObject itemPrefab;

    private readonly List<FloatingTextItem> items = new List<FloatingTextItem>();
    private readonly Queue<FloatingTextItem> waitingItems = new Queue<FloatingTextItem>();
    private bool isNextAllowed = true;
    private FloatingTextItem playing;

    public void AddFloatingText(Vector3 origin, string textToDisplay, FloatingTextItem.FloatingTextType type)
    {
        FloatingTextItem item = Instantiate(itemPrefab).GetComponent<FloatingTextItem>();
        item.transform.SetParent(transform, false);
        item.Init(textToDisplay, type, OnNextTextAllowed, OnComplete);

        // The origin is projected once, as a viewport point.
        Vector3 screenPosition = GameEngine.Module<ICameraModule>().WorldToScreenPoint(origin);
        item.UpdateContainerPosition(GameEngine.Module<IScreenModule>().ScreenToViewportPoint(screenPosition));

        items.Add(item);
        waitingItems.Enqueue(item);
        PlayNext();
    }

    public void Dispose()
    {
        foreach (FloatingTextItem item in items)
        {
            item.Dispose();
        }

        items.Clear();
        waitingItems.Clear();
        playing = null;
        isNextAllowed = true;
    }

    private void PlayNext()
    {
        if (!isNextAllowed || waitingItems.Count == 0)
            return;

        isNextAllowed = false;
        playing = waitingItems.Dequeue();
        playing.Play();
    }

    private void OnNextTextAllowed()
    {
        playing = null;
        isNextAllowed = true;
        PlayNext();
    }

    private void OnComplete(FloatingTextItem item)
    {
        items.Remove(item);
        item.Dispose();
        if (item == playing)
            OnNextTextAllowed();
    }
}

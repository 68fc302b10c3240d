/*
 * Relays the end of a queue item's hide animation: Init records the item, and OnHideAnimationEnd
 * raises OnAnimationEnd with it. The empty default handler lets the event fire without
 * subscribers.
 */
using Core.DataTypes;
using System;
using UnityEngine;

public class NotifyQueueAnimationEvent : MonoBehaviour
{
    #region Public Events

    public event Action<HeroMonsterQueueItem> OnAnimationEnd = a => { };

    #endregion Public Events

    #region private fields

    private HeroMonsterQueueItem itemToNotify;

    #endregion private fields

    #region method

    public void Init(HeroMonsterQueueItem item)
    {
        itemToNotify = item;
    }

    /// <summary>
    /// Called to send a notification when the animation is finished.
    /// </summary>
    public void OnHideAnimationEnd()
    {
        OnAnimationEnd(itemToNotify);
    }

    #endregion method
}

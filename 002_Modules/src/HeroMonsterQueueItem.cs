/*
 * Shows one entity's icon in the turn queue and reports back when its hide animation ends.
 * InitItem stores the entity, loads the matching icon and fills the tooltip. DeleteItem and
 * MoveItemToEnd both fire the same "Hide" trigger and only set a flag. When the image's
 * NotifyQueueAnimationEvent raises OnAnimationEnd, that flag decides whether OnDeleteItem or
 * OnMoveItem is raised to the owner. Each icon load first unloads the previous asset request and
 * stops its coroutine. The sprite is then applied when the new request completes.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HeroMonsterQueueItem : MonoBehaviour
{
    #region Delegate

    public delegate void DeleteItemHandler(HeroMonsterQueueItem item);

    public delegate void MoveItemHandler(HeroMonsterQueueItem item);

    #endregion Delegate

    #region Event

    public event DeleteItemHandler OnDeleteItem;

    public event MoveItemHandler OnMoveItem;

    #endregion Event

    #region Public Properties

    public IEntity Entity
    {
        get { return entity; }
    }

    public FollowLayoutElement Mover
    {
        get { return mover; }
    }

    #endregion Public Properties

    #region private fields

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Image itemImage;

    [SerializeField]
    private FollowLayoutElement mover;

    private IAssetRequest<Sprite> spriteRequest;
    private Coroutine routine;

    private IEntity entity;
    private bool deleteItemAfterAnim;
    private bool moveItemAfterAnim;

    #endregion private fields

    #region method

    private void Awake()
    {
        // Only a request that has already completed is applied here. A pending one gets its sprite
        // from LoadIcon once it finishes.
        if (spriteRequest != null && spriteRequest.Complete)
        {
            itemImage.sprite = spriteRequest.Asset;
        }

        // The notifier is given this item so it can pass it back. The handler ignores that
        // argument and reads its own flags instead.
        itemImage.GetComponent<NotifyQueueAnimationEvent>().Init(this);
        itemImage.GetComponent<NotifyQueueAnimationEvent>().OnAnimationEnd += QueueItem_OnAnimationEnd;
    }

    /// <summary>
    /// Init the item with an entity, launch the appear animation
    /// </summary>
    /// <param name="entity"></param>
    public void InitItem(IEntity entity, bool iconActive)
    {
        //Store the entity
        this.entity = entity;

        //Load the correct character icon
        UpdateIcon(entity.Id, iconActive);

        //Init the correct tooltip
        ToolTipDisplayer tooltip = itemImage.GetComponent<ToolTipDisplayer>();
        // Entity types other than Hero, Monster and Villain leave the tooltip uninitialised.
        if (entity.Type == EEntityType.Hero)
        {
            tooltip.InitWithHeroDetail((BaseHero)entity);
        }
        else if (entity.Type == EEntityType.Monster || entity.Type == EEntityType.Villain)
        {
            tooltip.InitWithEnemyDetail((BaseMonster)entity);
        }
    }

    /// <summary>
    /// Play the appear animation
    /// </summary>
    public void ShowItem()
    {
        animator.SetTrigger("Appear");
    }

    /// <summary>
    /// Play the disparition animation and deactivate the item
    /// </summary>
    public void DeleteItem()
    {
        animator.SetTrigger("Hide");
        // The item is not removed here. The owner does that in its OnDeleteItem handler once the
        // hide animation reports its end.
        deleteItemAfterAnim = true;
    }

    public void MoveItemToEnd()
    {
        animator.SetTrigger("Hide");
        moveItemAfterAnim = true;
    }

    public void HighlightIcon(bool highlight)
    {
        UpdateIcon(entity.Id, highlight);
    }
    #endregion method

    #region Callback

    private void QueueItem_OnAnimationEnd(HeroMonsterQueueItem obj)
    {
        // The delete flag is checked first, so if both flags are set, only OnDeleteItem is raised.
        if (deleteItemAfterAnim)
        {
            if (OnDeleteItem != null)
            {
                OnDeleteItem(this);
            }
        }
        else if(moveItemAfterAnim)
        {
            if (OnMoveItem != null)
            {
                OnMoveItem(this);
            }
        }
    }

    #endregion Callback

    /// <summary>
    /// Get and set the good icon according to the entity Id
    /// </summary>
    /// <param name="entityId"></param>
    private void UpdateIcon(EntityId entityId, bool iconActive)
    {
        // This unloads the previous request and stops its load. Without it, an older load could
        // finish later and overwrite the new sprite.
        Dispose();

        CharacterConfigEntry characterConfigEntry = GameEngine.Module<IEntityModule>().GetCharacterConfig(entityId);

        //Get icon linked to the current entity
        IconId iconId = characterConfigEntry.QueueIconActive;

        // Example: HighlightIcon(false) with a valid inactive icon shows QueueIconInactive. If
        // QueueIconInactive is IconId.Invalid, the active icon is shown even when inactive is
        // asked for.
        if (!iconActive && characterConfigEntry.QueueIconInactive != IconId.Invalid)
        {
            iconId = characterConfigEntry.QueueIconInactive;
        }

        spriteRequest = GameEngine.Module<IIconModule>().GetIcon(iconId);

        routine = GameEngine.CoroutineRunner(LoadIcon());
    }

    private IEnumerator LoadIcon()
    {
        // The coroutine waits on the asset request itself. The image may be destroyed before the
        // load finishes, hence the null check.
        yield return spriteRequest;

        if (itemImage != null)
        {
            itemImage.sprite = spriteRequest.Asset;
        }


        routine = null;
    }

    public void Dispose()
    {
        if (routine != null)
        {
            GameEngine.CoroutineStopper(routine);
        }

        // Clearing spriteRequest means repeated calls, such as UpdateIcon followed by OnDestroy,
        // unload each request only once.
        if (spriteRequest != null)
        {
            spriteRequest.Unload();
            spriteRequest = null;
        }
    }

    private void OnDestroy()
    {
        if (itemImage != null)
        {
            // Unsubscribing keeps the notifier from holding a handler for a destroyed item.
            itemImage.GetComponent<NotifyQueueAnimationEvent>().OnAnimationEnd -= QueueItem_OnAnimationEnd;
        }

        Dispose();
    }
}

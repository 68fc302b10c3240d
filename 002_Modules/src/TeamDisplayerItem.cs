/*
 * Shows one team slot in a locked, empty or hero state. The index-based Init sets the locked or
 * empty visuals, the hero Init records the id and loads the hero's portrait sprite in a coroutine,
 * and ClearHero returns the slot to the empty state. Dispose stops a running load and unloads the
 * current sprite request.
 */
using System.Collections;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using UnityEngine.UI;

public class TeamDisplayerItem : MonoBehaviour
{
    [SerializeField]
    private Image heroPortrait;

    [SerializeField]
    private GameObject lockImage;

    [SerializeField]
    private GameObject emptySlotImage;
    [SerializeField]
    private ToolTipDisplayer slotUnlockTooltip;

    private Coroutine loadRoutine;

    private IAssetRequest<Sprite> iconRequest;

    private IEntityModule entityModule;

    public EntityId CurrentId => currentId;

    private EntityId currentId = EntityId.Invalid;

    private void Awake()
    {
        entityModule = GameEngine.Module<IEntityModule>();
    }

    public void Init(bool isLocked, int index, int unlockLevel)
    {
        heroPortrait.gameObject.SetActive(false);
        lockImage.SetActive(isLocked);
        emptySlotImage.SetActive(!isLocked);
        if (isLocked)
        {
            // Slot numbers are passed one-based, so index 0 is reported as slot 1.
            slotUnlockTooltip.InitWithSlotUnlockDetail(index+1, unlockLevel);
        }
    }

    public void Init(EntityId heroId)
    {
        // The id is set before loading, so CurrentId reflects the hero immediately, which
        // TeamDisplayer relies on when shifting slots.
        currentId = heroId;
        var config = entityModule.GetHeroConfig(heroId);
        var heroIcon = config.QueueIconActive;

        // Stops and releases any earlier portrait load before starting the new one.
        Dispose();
        loadRoutine = StartCoroutine(LoadIcon(heroIcon));
    }

    IEnumerator LoadIcon(IconId heroIcon)
    {
        iconRequest = GameEngine.Module<IIconModule>().GetIcon(heroIcon);

        yield return iconRequest;

        // The portrait appears only once the sprite has loaded, and the lock and empty images are
        // then hidden.
        heroPortrait.gameObject.SetActive(true);
        heroPortrait.sprite = iconRequest.Asset;

        lockImage.SetActive(false);
        emptySlotImage.SetActive(false);
    }

    public void ClearHero()
    {
        currentId = EntityId.Invalid;
        heroPortrait.gameObject.SetActive(false);
        emptySlotImage.SetActive(true);
    }

    public void Dispose()
    {
        if (loadRoutine != null)
        {
            StopCoroutine(loadRoutine);
            loadRoutine = null;
        }

        if (iconRequest != null)
        {
            iconRequest.Unload();
            iconRequest = null;
        }
    }
}

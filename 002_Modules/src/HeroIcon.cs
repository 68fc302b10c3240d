/*
 * Shows a hero's icon in its locked or unlocked state. UpdateIcon reads the hero's unlock
 * progression, toggles the lock overlay and the button, then requests the matching sprite and
 * applies it from a coroutine once it has loaded. Each update, and OnDestroy, first stops the
 * previous coroutine and unloads the previous sprite request, so the icon holds one request at a
 * time.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using UnityEngine.UI;

public class HeroIcon : MonoBehaviour
{
    [SerializeField]
    private GameObject lockImage;

    private Image powerImage;
    private Button heroButton;
    private IAssetRequest<Sprite> spriteRequest;

    private Coroutine routine;

    private void Awake()
    {
        powerImage = GetComponent<Image>();
        heroButton = GetComponent<Button>();

        // UpdateIcon may run before Awake; powerImage is then still null and LoadIcon skips the
        // assignment, so a request that has already finished is applied here instead.
        if (spriteRequest != null && spriteRequest.Complete)
        {
            powerImage.sprite = spriteRequest.Asset;
        }
    }

    public void UpdateIcon(Core.Enum.EHero hero)
    {
        // Stops the previous load and unloads its sprite before a new request replaces it.
        Dispose();

        Modules.Entity.HeroConfigEntry heroEntry = GameEngine.Module<IEntityModule>().GetHeroConfig(hero);

        //Lock
        bool isUnlocked = GameEngine.Module<IProgressionModule>().HeroesProgression.GetHeroProgression(heroEntry.HeroId).IsUnlocked;

        if (lockImage != null)
        {
            lockImage.SetActive(!isUnlocked);
        }

        if (heroButton != null)
        {
            heroButton.interactable = isUnlocked;
        }

        IconId iconId = isUnlocked ? heroEntry.UnlockedIcon : heroEntry.LockedIcon;
        spriteRequest = GameEngine.Module<IIconModule>().GetIcon(iconId);
        routine = GameEngine.CoroutineRunner(LoadIcon());
    }

    private System.Collections.IEnumerator LoadIcon()
    {
        yield return spriteRequest;

        if (powerImage != null)
        {
            powerImage.sprite = spriteRequest.Asset;
        }

        routine = null;
    }

    public void Dispose()
    {
        if (routine != null)
        {
            GameEngine.CoroutineStopper(routine);
        }

        if (spriteRequest != null)
        {
            spriteRequest.Unload();
            spriteRequest = null;
        }
    }

    private void OnDestroy()
    {
        Dispose();
    }
}

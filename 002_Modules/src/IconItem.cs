/*
 * Loads an icon sprite into the Image on the same object. UpdateIcon releases any earlier load,
 * asks the icon module for the sprite and runs LoadIcon on the engine's coroutine runner, which
 * shows the image and assigns the sprite once the request completes. Dispose and OnDestroy stop
 * the load, unload a completed sprite and restore the default sprite.
 */
using System.Collections;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using UnityEngine;
using UnityEngine.UI;

public class IconItem : MonoBehaviour
{
    private Image icon;
    
    private IAssetRequest<Sprite> spriteRequest;
    private Coroutine routine;
    
    [SerializeField] private Sprite defaultSprite;
    
    private void Awake()
    {
        icon = GetComponent<Image>();
        // The image stays hidden until a load finishes.
        icon.enabled = false;
        if (spriteRequest != null && spriteRequest.Complete)
        {
            icon.sprite = spriteRequest.Asset;
        }
    }

    public void UpdateIcon(IconId iconId)
    {
        Dispose();
        // An invalid or null id leaves the image hidden and makes no request.
        if (iconId == IconId.Invalid || iconId == null)
        {
            if (icon != null)
            {
                icon.enabled = false;
            }
            return;
        }
        spriteRequest = GameEngine.Module<Core.Interface.IIconModule>().GetIcon(iconId);
        routine = GameEngine.CoroutineRunner(LoadIcon());
    }

    private IEnumerator LoadIcon()
    {
        yield return spriteRequest;
        if (icon != null)
        {
            icon.enabled = true;
            icon.sprite  = spriteRequest.Asset;
        }

        routine = null;
    }

    public void Dispose()
    {
        if (routine != null)
        {
            GameEngine.CoroutineStopper(routine);
        }

        // Only a completed request is unloaded and cleared; an incomplete one is kept.
        if (spriteRequest != null && spriteRequest.Complete)
        {
            spriteRequest.Unload();
            spriteRequest = null;
        }

        if (defaultSprite != null && icon != null)
        {
            icon.sprite = defaultSprite;
        }
    }

    public void SetIconColor(Color color)
    {
        if (icon != null)
        {
            icon.color = color;
        }
    }

    private void OnDestroy()
    {
        Dispose();
    }
}

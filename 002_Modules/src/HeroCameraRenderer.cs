/*
 * Renders a hero model to a texture for UI display. Init sizes a render texture from the target
 * RawImage, points the camera at it, moves the hero visual under an anchor chosen by display type
 * and hero, and puts the visual's whole hierarchy on the UI layer. OnDestroy detaches and frees
 * the texture.
 */
using Core.Enum;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeroCameraRenderer : MonoBehaviour
{
    [SerializeField]
    private Transform heroAnchorFull;

    [SerializeField]
    private List<HeroTorsoAnchor> heroAnchorTorso;

    [SerializeField]
    private List<HeroTorsoAnchor> heroAnchorArmory;

    [SerializeField]
    private Camera camera;

    private RenderTexture heroTexture;

    public RenderTexture HeroTexture
    {
        get
        {
            return heroTexture;
        }
    }

    public void Init(EHero heroToDisplay, RawImage renderImage, Transform visual, EDisplayType displayType)
    {
        var rect = renderImage.GetComponent<RectTransform>();
        // Sizes are truncated to int: a 512.7 by 300.4 rect gives a 512 by 300 texture, and depth
        // 0 means no depth buffer.
        heroTexture = new RenderTexture((int)rect.rect.width, (int)rect.rect.height, 0);
        camera.targetTexture = heroTexture;

        // worldPositionStays false keeps the visual's local transform, so it sits at the anchor's
        // position.
        visual.SetParent(GetHeroAnchor(displayType, heroToDisplay), false); ;

        RecursiveSetLayer(LayerMask.NameToLayer("UI"), visual.transform);
    }

    private void OnDestroy()
    {
        if (heroTexture != null)
        {
            if (camera != null)
            {
                camera.targetTexture = null;
            }
            // Detached from the camera first, then released and destroyed, because a RenderTexture
            // is not freed along with the GameObject.
            heroTexture.Release();
            Destroy(heroTexture);
            heroTexture = null;
        }
    }

    private Transform GetHeroAnchor(EDisplayType displayType, EHero heroToDisplay)
    {
        switch (displayType)
        {
            case EDisplayType.Torso:
                // Torso and Armory anchors are per hero; any other display type uses the single
                // full-body anchor.
                return heroAnchorTorso.Find(hat => hat.hero == heroToDisplay).anchor;
            case EDisplayType.Armory:
                return heroAnchorArmory.Find(haa => haa.hero == heroToDisplay).anchor;
            default:
                return heroAnchorFull;
        }
    }

    /// <summary>
    /// Children don't inherit a layer, so each descendant is set one by one.
    /// </summary>
    private void RecursiveSetLayer(int layer, Transform t)
    {
        t.gameObject.layer = layer;

        for (int i = 0; i < t.childCount; i++)
        {
            RecursiveSetLayer(layer, t.GetChild(i));
        }
    }

    [Serializable]
    public class HeroTorsoAnchor
    {
        public EHero hero;
        public Transform anchor;
    }

    public enum EDisplayType
    {
        Full,
        Torso,
        Armory
    }
}

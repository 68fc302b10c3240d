/*
 * Shows one hero as a rotatable 3D model in a RawImage. DisplayHero tears down the previous setup
 * and starts a coroutine that loads the hero's visual, spawns the render prefab, hands it the
 * visual and swaps in menu shaders. Only then does it enable the image. Dragging turns the visual
 * around its vertical axis, and ToggleVisual shows or hides it, including a visual that is still
 * loading.
 */
using Core;
using Core.DataTypes;
using Core.Interface;
using Modules.Character;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeroDisplayer : MonoBehaviour, IDragHandler
{
    [SerializeField]
    private Transform heroAnchor;

    [SerializeField]
    private float rotationSpeed;

    [SerializeField]
    private RawImage renderImage;

    [SerializeField]
    private GameObject displayPrefab;

    [SerializeField]
    private HeroCameraRenderer.EDisplayType displayType;

    private const string shaderToReplace = "AlbeTia/Characters";

    private const string newShader = "AlbeTia/CharactersMainMenu";

    private const string shaderToReplaceAsharra = "AlbeTia/Asharra";

    private const string newShaderAsharra = "AlbeTia/CharactersMainMenuAsharra";

    private BaseHero hero;

    private Coroutine heroDisplay;

    private RenderTexture heroTexture;

    private GameObject displaySetup;

    /// <summary>
    /// Remembered so that a visual finishing its load after ToggleVisual is called still gets the
    /// requested visibility.
    /// </summary>
    private bool isActive = true;

    private void Awake()
    {
        // Stays hidden until a render texture exists to show.
        renderImage.enabled = false;
    }

    public void ToggleVisual(bool isActive)
    {
        this.isActive = isActive;

        if (hero != null && hero.Visual != null)
        {
            hero.Visual.SetActive(isActive);

            if (isActive)
            {
                hero.SetAnimatorState("IdleMenu");
            }
        }
    }

    public void DisplayHero(BaseHero hero)
    {
        Dispose();
        this.hero = hero;
        heroDisplay = StartCoroutine(DisplayHeroRoutine());
    }

    private IEnumerator DisplayHeroRoutine()
    {
        yield return hero.AddVisual();

        // The hero may have been disposed while its visual loaded, for example when another hero
        // is picked on the selection screen; nothing is set up then.
        if (hero.IsDisposed)
        {
            yield break;
        }

        hero.Visual.SetActive(isActive);
        heroDisplay = null;
        displaySetup = Instantiate(displayPrefab);
        var cameraRenderer = displaySetup.GetComponent<HeroCameraRenderer>();
        cameraRenderer.Init(HeroUtil.GetHero(hero.Id), renderImage, hero.Visual.transform, displayType);
        renderImage.texture = cameraRenderer.HeroTexture;
        SwitchShader(hero.Visual);
        hero.SetAnimatorState("IdleMenu");
        renderImage.enabled = true;
    }

    public void OnDrag(PointerEventData data)
    {
        var localEulerAngles = hero.Visual.transform.localEulerAngles;
        // Example: a 10-pixel drag to the right at rotationSpeed 0.5 lowers the yaw by 5 degrees.
        localEulerAngles.y -= data.delta.x * rotationSpeed;
        hero.Visual.transform.localEulerAngles = localEulerAngles;
    }

    private void SwitchShader(GameObject visual)
    {
        var renderers = visual.GetComponentsInChildren<Renderer>();
        foreach (var renderer in renderers)
        {
            // Renderer.materials returns per-renderer instances, so the shader swap leaves the
            // shared material assets unchanged.
            foreach (var mat in renderer.materials)
            {
                if (mat.shader.name == shaderToReplace)
                {
                    mat.shader = Shader.Find(newShader);
                }
                if (mat.shader.name == shaderToReplaceAsharra)
                {
                    mat.shader = Shader.Find(newShaderAsharra);
                }
            }
        }
    }

    /// <summary>
    /// Also called at the start of DisplayHero, so at most one render setup exists at a time; the
    /// hero entity itself is not disposed here.
    /// </summary>
    public void Dispose()
    {
        if (renderImage != null)
        {
            renderImage.enabled = false;
        }

        if (heroDisplay != null)
        {
            StopCoroutine(heroDisplay);
            heroDisplay = null;
        }

        if (displaySetup != null)
        {
            Destroy(displaySetup);
        }
    }
}

/*
 * Owns one entity's health bar: it loads the bar prefab asynchronously, places it under the HUD
 * anchor, and moves it each update by projecting a world anchor into viewport space. Until
 * InstantiateVisual finishes, the update calls do nothing, and Dispose releases both the asset
 * request and the bar object.
 */
using Torrotor.Framework.AssetBundle;
using Core.Interface;
using System.Collections;
using UnityEngine;

public class LifeBarItem {
    private LifeBar lifeBar;
    private Transform anchor; //target to anchor the lifebar to

    /// <summary>
    /// Kept so Dispose can unload the asset this bar was created from.
    /// </summary>
    private IAssetRequest<GameObject> request;

    //Assign modules in constructor
    private ICameraModule cameraModule;
    private IScreenModule screenModule;

    public LifeBarItem(Transform anchor) {
        this.anchor = anchor;

        //Assign default modules
        cameraModule = GameEngine.Module<ICameraModule>();
        screenModule = GameEngine.Module<IScreenModule>();
    }
    public LifeBar LifeBar => lifeBar;

    public IEnumerator InstantiateVisual(IEntity owner, AssetPath lifeBarAsset, Transform hudAnchor) {
        request = GameEngine.AssetBundleModule.GetAsset<GameObject>(lifeBarAsset);
        // Yielding on the request makes the instantiation wait until the asset has loaded.
        yield return request;

        var lifeBarUI = Object.Instantiate(request.Asset);
        // Passing false keeps the prefab's local layout relative to the HUD anchor instead of its
        // world position.
        lifeBarUI.transform.SetParent(hudAnchor, false);
        this.lifeBar = lifeBarUI.GetComponent<LifeBar>();
        // Owners that are not BaseCharacter leave Owner null.
        lifeBar.Owner = owner as Modules.Character.BaseCharacter;
    }

    public void UpdatePosition() {
        
        if (lifeBar == null || anchor == null)
            return;

        // World point to screen pixels to the 0–1 viewport range; for example, pixel (960,540) on
        // a 1920x1080 screen becomes (0.5,0.5).
        var screenPosition = cameraModule.WorldToScreenPoint(anchor.position);
        screenPosition = screenModule.ScreenToViewportPoint(screenPosition);
        lifeBar.UpdateHealthBarPosition(screenPosition);
    }

    public void UpdateHealthBar(int currentHp, int maxHp) {
        if (lifeBar == null) {
            return;
        }

        lifeBar.UpdateHealthBar(currentHp, maxHp);
    }

    public void Dispose() {
        request.Unload();

        if (lifeBar != null) {
            Object.Destroy(lifeBar.gameObject);
        }
    }
}

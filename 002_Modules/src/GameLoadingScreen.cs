/*
 * Loading screen whose fill bar follows an ILoader. InitLoader resets the bar to zero and
 * subscribes to the loader's progress and completion events. Hide removes those subscriptions. The
 * screen animates in through Show and out through HideLoading, which are separate from Hide.
 */
using Core.Interface;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameLoadingScreen : AnimateScreenBehaviour, IScreen
{
    [SerializeField]
    private Image loadingFillImage;

    [SerializeField]
    private bool showLoadingFillEditor;

    private ILoader loader;

    public void InitLoader(ILoader loader)
    {
        // The fill image is switched off, so its progress is set but not shown unless something
        // enables it.
        loadingFillImage.gameObject.SetActive(false);
        UpdateProgress(0);

        this.loader = loader;

        loader.OnLoadProgress += OnLoadProgress;
        loader.OnLoadComplete += OnLoadComplete;
    }

    private void OnLoadComplete()
    {
        // Completion forces a full bar regardless of the last reported progress.
        UpdateProgress(1f);
    }

    private void OnLoadProgress(float progress)
    {
        UpdateProgress(progress);
    }

    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }

    public Coroutine Hide()
    {
        // A loader is only present after InitLoader; Hide does no animation and just detaches the
        // handlers.
        if (loader != null)
        {
            loader.OnLoadProgress -= OnLoadProgress;
            loader.OnLoadComplete -= OnLoadComplete;
        }

        return null;
    }

    public void HideImmediate()
    {
    }

    public Coroutine Show(params object[] param)
    {
        AnimateIn();
        return null;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }

    public void UpdateProgress(float percentProgress)
    {
        // Progress is skipped when no fill image is assigned.
        if(loadingFillImage != null)
        {
            loadingFillImage.fillAmount = percentProgress;
        }
    }

    public void HideLoading(Action callback)
    {
        // The callback is handed to the base class's out animation.
        AnimateOut(callback);
    }
}

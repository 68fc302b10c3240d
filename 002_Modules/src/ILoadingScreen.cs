/*
 * Loading screen contract that shows or hides a progress display and a spinner. Hide takes a
 * completion callback, and OnHideCallbackDone is a settable action.
 */
using System;
using UnityEngine;

public interface ILoadingScreen
{
    GameObject GameObject { get; }

    void ShowProgress();
    void HideProgress();
    void UpdateProgress(float progress);

    void ShowSpinner();
    void HideSpinner();
    
    void Hide(Action onDone);

    Action OnHideCallbackDone { set; get; }
}

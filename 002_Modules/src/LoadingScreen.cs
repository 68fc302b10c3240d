/*
 * Loading screen with a percentage label, a spinner and a group of progress graphics faded by
 * CrossFadeAlpha. Enabling it plays Intro, and Hide plays Outro. When the animator's event helper
 * reports OutroDone, the one-shot callback given to Hide runs first, then the standing
 * OnHideCallbackDone.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LoadingScreen : MonoBehaviour, ILoadingScreen {
    [SerializeField] private Text progressLabel;
    [SerializeField] private Image spinner;
    [SerializeField] private Graphic[] progressFadeGroup;
    [SerializeField] private Animator animator;

    private Action onHideScreenDone;
    private Action onHideCallbackDone;
    public Action OnHideCallbackDone { get { return onHideCallbackDone; } set { onHideCallbackDone = value; } }

    private void Awake() {
        // Start fully transparent, since the fades act on the canvas renderer alpha.
        foreach(var graphic in progressFadeGroup) {
            graphic.canvasRenderer.SetAlpha(0f);
        }
        if(spinner != null) {
            spinner.canvasRenderer.SetAlpha(0f);
        }
        UpdateProgress(0f);

        animator.GetComponent<TriggerAnimationEvent>().AnimationStepReached += OnAnimationStepReached;
    }

    public void OnEnable() {
        animator.SetTrigger("Intro");
    }

    public GameObject GameObject => gameObject;

    public void ShowProgress() {
        foreach(var graphic in progressFadeGroup) {
            // Half-second fade that follows Time.timeScale, because ignoreTimeScale is false.
            graphic.CrossFadeAlpha(1f, 0.5f, false);
        }
    }

    public void HideProgress() {
        foreach(var graphic in progressFadeGroup) {
            graphic.CrossFadeAlpha(0f, 0.5f, false);
        }
    }

    public void Hide(Action onDone) {
        onHideScreenDone = onDone;
        animator.SetTrigger("Outro");
    }

    private void OnAnimationStepReached(object sender, string trigger) {
        if(trigger.Equals("OutroDone")) {
            if(onHideScreenDone != null) {
                onHideScreenDone();
            }
            // Cleared so that a later OutroDone does not run the same Hide callback again;
            // OnHideCallbackDone is kept.
            onHideScreenDone = null;
            if (onHideCallbackDone != null) {
                onHideCallbackDone();
            }
        }
    }

    public void UpdateProgress(float progress) {
        // Truncates rather than rounds: 0.456 gives 45 and shows 45%.
        progressLabel.text = (int)(progress * 100f) + "%";
    }

    public void ShowSpinner() {
        if(spinner != null) {
            spinner.CrossFadeAlpha(1f, 0.5f, false);
        }
    }

    public void HideSpinner() {
        if(spinner != null) {
            spinner.CrossFadeAlpha(0f, 0.5f, false);
        }
    }
}

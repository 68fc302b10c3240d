/*
 * Intro screen whose button stays disabled until the intro animation finishes. Closing plays the
 * out animation, then unloads the screen, records that the intro was shown and enters the map.
 */
using Core.Interface;
using UnityEngine;
using UnityEngine.UI;
using Core.DataTypes;
using Core.Enum;

public class IntroductionScreen : AnimateScreenBehaviour, IScreen {
    [SerializeField] private Button button;

    public GameObject GameObject => gameObject;

    public Coroutine Hide() {
        return null;
    }

    public void HideImmediate() {

    }

    public Coroutine Show(params object[] param) {
        button.interactable = false;
        AnimateIn();
        return null;
    }

    /// <summary>
    /// Same as Show, so it also disables the button and animates in.
    /// </summary>
    public Coroutine ShowImmediate(params object[] param) {
        return Show(param);
    }

    protected override void OnIntroDone() {
        button.interactable = true;
    }

    public void CloseClick() {
        AnimateOut(() => {
            GameEngine.Module<IScreenModule>().UnloadScreen(EScreen.IntroductionScreen);
            GameEngine.Module<IProgressionModule>().QuestProgression.RegisterIntroScreenShown();
            GameEngine.Module<IGameSessionModule>().EnterMap();
        });
    }
}

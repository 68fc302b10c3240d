/*
 * Plays the outro, waits for any key press once the intro animation has finished, and then
 * animates out. After that it records that the outro was shown for the session's difficulty and
 * loads and shows the open-chest screen. It unloads itself last.
 */
using System.Collections;
using Core.Enum;
using Core.Interface;
using UnityEngine;

public class OutroScreen : AnimateScreenBehaviour, IScreen
{
    private bool introDone;
    private bool animateOut;

    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }

    public Coroutine Hide()
    {
        return null;
    }

    public void HideImmediate()
    {
    }

    public Coroutine Show(params object[] param)
    {
        // Both flags are reset so the screen can be shown again after an earlier close.
        animateOut = false;
        introDone = false;
        AnimateIn();
        return null;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }

    protected override void OnIntroDone()
    {
        introDone = true;
    }

    public void Update()
    {
        // introDone blocks key presses during the intro animation, and animateOut makes sure the
        // close runs once.
        if (Input.anyKeyDown && introDone && !animateOut)
        {
            Close();
            animateOut = true;
        }
    }

    private void Close()
    {
        AnimateOut(delegate
            {
                EDifficulty difficulty = GameEngine.Module<IGameSessionModule>().Difficulty;
                GameEngine.Module<IProgressionModule>().QuestProgression.RegisterOutroScreenShown(difficulty);
                // The coroutine runs on this screen, which stays loaded until the coroutine's
                // final step.
                StartCoroutine(ShowOpenChestScreen());
            });
    }

    private IEnumerator ShowOpenChestScreen()
    {
        // Loading is awaited before showing, and the outro screen is unloaded only after the chest
        // screen is shown.
        yield return GameEngine.Module<IScreenModule>().LoadScreen(EScreen.OpenChestScreen);
        yield return GameEngine.Module<IScreenModule>().ShowScreen(EScreen.OpenChestScreen);
        GameEngine.Module<IScreenModule>().UnloadScreen(EScreen.OutroScreen);
    }
}

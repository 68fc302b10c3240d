using System.Collections;
using Core.Enum;
using Core.Interface;
using Modules.Tutorial;
using TMPro;
using UnityEngine;

/// <summary>
/// Tutorial hint showing a localized text; it hides itself once the info's display duration has
/// passed.
/// </summary>
public class TutorialHintScreen : MonoBehaviour, IScreen
{
    [SerializeField]
    private TextMeshProUGUI text;

    public GameObject GameObject => gameObject;

    public Coroutine Hide()
    {
        return null;
    }

    public void HideImmediate()
    {

    }

    public Coroutine Show(params object[] param)
    {
        if (param != null && param.Length == 1 && param[0] is TutorialHintInfo)
        {
            var info = param[0] as TutorialHintInfo;
            text.text = I2.Loc.ScriptLocalization.Get(info.TextLocId);

            // A new hint shown meanwhile restarts the duration.
            StopAllCoroutines();
            StartCoroutine(HideAfter(info.DisplayDuration));
        }

        return null;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }

    private IEnumerator HideAfter(float duration)
    {
        yield return new WaitForSeconds(duration);

        GameEngine.Module<IScreenModule>().HideScreen(EScreen.TutorialHint);
    }
}

using Core.Interface;
using UnityEngine;

/// <summary>
/// Tutorial focus placing its highlight over a UI element, with an arrow pointing at it when
/// asked.
/// </summary>
public class TutorialFocusScreen : MonoBehaviour, IScreen
{
    [SerializeField]
    private RectTransform highlight;
    [SerializeField]
    private GameObject arrow;

    public GameObject GameObject => gameObject;

    public Coroutine Hide()
    {
        return null;
    }

    public void HideImmediate()
    {

    }

    /// <summary>
    /// Takes the element's RectTransform and whether the arrow is displayed.
    /// </summary>
    public Coroutine Show(params object[] param)
    {
        if (param != null && param.Length == 2 && param[0] is RectTransform && param[1] is bool)
        {
            var target = param[0] as RectTransform;
            highlight.position = target.position;
            highlight.sizeDelta = target.sizeDelta;
            arrow.SetActive((bool)param[1]);
        }

        return null;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }
}

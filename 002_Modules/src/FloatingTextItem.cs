/*
 * A floating combat text that rises and fades out. Init picks the label for the text type (or the
 * default one), sets its colour, and keeps the object hidden until Play. While active, Update
 * counts duration down, moves the label up, and fades it over the last fadeTimeTreshold seconds.
 * It signals once when the label has risen past its own height, so the next text may start, and
 * once when the duration runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TMPro;
using UnityEngine;
using I2.Loc;

public class FloatingTextItem : MonoBehaviour
{
    public enum FloatingTextType
    {
        Healing,
        Damage,
        Crit,
        Dodge,
        GoodStatus,
        BadStatus,
        Xp,
        Disarm,
        Trigger,
        SpellWard,
        InitiativeThrow,
        CriticalHit,
        Adrenaline,

        ItemUsed,
    }

    [Serializable]
    public class FloatingTextLink
    {
        /// <summary>
        /// The first link whose type matches is used, so a duplicate type has no effect.
        /// </summary>
        public FloatingTextType type;
        public TextMeshProUGUI text;
    }

    [SerializeField]
    private List<FloatingTextLink> textLinks = new List<FloatingTextLink>();

    [SerializeField]
    private TextMeshProUGUI defaultText;

    [SerializeField]
    private float speed;

    /// <summary>
    /// Counted down each frame and never reset, so an item plays once.
    /// </summary>
    [SerializeField]
    private float duration;
    [SerializeField]
    private float fadeTimeTreshold;

    private RectTransform child;

    private Action onNextTextAllowed;
    private Action<FloatingTextItem> onComplete;

    private bool isActive;
    private bool nextNotified;

    public bool IsActive
    {
        get
        {
            return isActive;
        }
    }

    private RectTransform cachedTransform;

    private TextMeshProUGUI text;

    /// <summary>
    /// Every label is hidden first, so only the selected one is visible.
    /// </summary>
    private void SelectText(FloatingTextType type)
    {
        foreach (FloatingTextLink link in textLinks)
        {
            link.text.gameObject.SetActive(false);
        }
        defaultText.gameObject.SetActive(false);

        FloatingTextLink matchingLink = textLinks.FirstOrDefault(x => x.type == type);
        if (matchingLink != null)
        {
            text = matchingLink.text;
        }
        else
        {
            text = defaultText;
        }

        text.gameObject.SetActive(true);
    }

    public void Init(string textToDisplay, FloatingTextType type, Action onNextTextAllowed, Action<FloatingTextItem> onComplete)
    {
        // cachedTransform is only fetched here, so Init must run before UpdateContainerPosition.
        cachedTransform = GetComponent<RectTransform>();

        this.onNextTextAllowed = onNextTextAllowed;
        this.onComplete = onComplete;

        SelectText(type);

        text.text = textToDisplay;

        child = text.GetComponent<RectTransform>();

        switch (type)
        {
            case FloatingTextType.Crit:
            case FloatingTextType.BadStatus:
            case FloatingTextType.Trigger:
			case FloatingTextType.SpellWard:
                text.color = Color.red;
                break;
            case FloatingTextType.Healing:
            case FloatingTextType.GoodStatus:
                text.color = Color.green;
                break;
            case FloatingTextType.Dodge:
            case FloatingTextType.Disarm:
                text.color = Color.yellow;
                break;
            case FloatingTextType.Xp:
                text.color = new Color(0.78f, 0f, 0.78f, 1f);
                break;
            // These types keep the colour the label already has in the prefab.
            case FloatingTextType.CriticalHit:
            case FloatingTextType.InitiativeThrow:
            case FloatingTextType.Adrenaline:
                break;
            default:
                text.color = Color.white;
                break;
        }

        gameObject.SetActive(false);
    }

    public void Play()
    {
        isActive = true;
        gameObject.SetActive(true);
    }

    public void UpdateContainerPosition(Vector2 position)
    {
        // Flipped like AnchoredUiItem: a viewport y of 0.2 becomes an anchor y of 0.8.
        position.y = 1f - position.y;

        cachedTransform.anchorMin = position;
        cachedTransform.anchorMax = position;
        cachedTransform.anchoredPosition3D = Vector3.zero;
    }

    private void Update()
    {
        if (!IsActive)
            return;

        CheckDuration();
        CheckNextTextAllowed();

        Vector2 pos = child.anchoredPosition;

        // The label rises by speed units per second in anchored space.
        pos.y += speed * Time.deltaTime;

        child.anchoredPosition = pos;

        // Fully opaque until duration drops below the threshold; with 0.25 left and a threshold of
        // 0.5, alpha is 0.5.
        text.alpha = Mathf.Clamp01(duration / fadeTimeTreshold);
    }

    private void CheckDuration()
    {
        duration -= Time.deltaTime;

        // isActive turns false right after, so onComplete fires once; the rest of that frame's
        // Update still runs.
        if (duration <= 0f)
        {
            onComplete(this);
            isActive = false;
        }
    }

    private void CheckNextTextAllowed()
    {
        if (nextNotified)
            return;

        // True once the label's y offset exceeds its own height, for example a height of 40 with y
        // at 41.
        bool isAllowed = child.rect.height < child.anchoredPosition.y;

        if(isAllowed)
        {
            onNextTextAllowed();
            // Set so the next-text callback fires only once.
            nextNotified = true;
        }
    }

    public void Dispose()
    {
        isActive = false;

        Destroy(gameObject);
    }
}

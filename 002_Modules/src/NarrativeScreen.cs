/*
 * Shows a narrative text page by page between an intro and an outro animation. InitScreen must run
 * before Show. It stores the delay, splits the localized text into pages at break markers, shows
 * the first page, and picks either the teller layout (portrait, paper, text colour, optional name)
 * or a centered layout on the default paper. Show waits the delay in real time, then fires the
 * Intro trigger. Animation events from TriggerAnimationEvent gate input: IntroEnd enables paging,
 * Next moves through the pages and fires Outro after the last one, and OutroEnd raises
 * OnCloseRequest. Hide and HideImmediate do nothing, so closing is left to subscribers of
 * OnCloseRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using I2.Loc;
using Modules.Quest;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class NarrativeScreen : MonoBehaviour, IScreen
{
    /// <summary>
    /// Inspector look for one teller, matched to the narrative by the teller field in InitScreen.
    /// </summary>
    [Serializable]
    public class NarrativeTeller
    {
        public ENarrativeTeller teller;
        public Sprite           image;
        public Sprite           paperSprite;
        public Color            textColor;
        public EntityId         entityId;
    }
    
    [SerializeField] private Animator                  mainAnimator;
    [SerializeField] private TextMeshProUGUI           narrativeText;
    [SerializeField] private GameObject                blocker;
    [SerializeField] private Image                     tellerImage;
    [SerializeField] private Image                     paperImage;
    [SerializeField] private Sprite                    defaultPaperSprite;
    [SerializeField] private TextMeshProUGUI           centeredNarrativeText;
    [SerializeField] private TextMeshProUGUI           tellerNameText;
    [SerializeField] private List<NarrativeTeller>     tellers = new List<NarrativeTeller>();

    /// <summary>
    /// The pages of the current narrative. The localized text must give at least one page, because
    /// InitScreen shows texts[0].
    /// </summary>
    private List<string> texts = new List<string>();

    /// <summary>
    /// Only true between the IntroEnd event and the press that starts the outro, so input during
    /// the animations is ignored.
    /// </summary>
    private bool        isScreenShown;
    private Narrative   currentNarrative;
    private float       delayBeforeShow;
    private int         currentTextIndex;

    public delegate void OnCloseRequestHandler();

    public event OnCloseRequestHandler OnCloseRequest;
    
    public void Awake()
    {
        // Subscribed here and removed in OnDestroy, so the handler lives only as long as this
        // object.
        mainAnimator.GetComponent<TriggerAnimationEvent>().AnimationStepReached += AnimationStepReached;
    }

    public void OnDestroy()
    {
        currentNarrative = null;

        mainAnimator.GetComponent<TriggerAnimationEvent>().AnimationStepReached -= AnimationStepReached;
    }

    public GameObject GameObject
    {
        get { return this.gameObject; }
    }

    public Coroutine Hide()
    {
        return null;
    }

    public void HideImmediate()
    {
    }

    /// <summary>
    /// Returns null, so a caller that yields on it does not wait for the delay or the intro.
    /// </summary>
    public Coroutine Show(params object[] param)
    {
        StartCoroutine(WaitAndShow());
        return null;
    }

    /// <summary>
    /// Behaves like Show, including the delay.
    /// </summary>
    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }

    private IEnumerator WaitAndShow()
    {
        // Real-time wait, so the delay still passes when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(delayBeforeShow);

        mainAnimator.SetTrigger("Intro");
    }

    public void InitScreen(Narrative narrative, float delayBeforeShow = 0.0f)
    {
        this.delayBeforeShow = delayBeforeShow;
        currentNarrative = narrative;
        currentTextIndex = 0;
        ExtractTexts();
        SetText(currentTextIndex);

        blocker.SetActive(currentNarrative.IsFullscreenBlocker);

        
        // The name is hidden by default; only the teller branch below can show it again.
        tellerNameText.gameObject.SetActive(false);
        
        NarrativeTeller teller = tellers.FirstOrDefault(x => x.teller == narrative.NarrativeTeller);
        if (teller != null)
        {
            tellerImage.sprite  = teller.image;
            paperImage.sprite   = teller.paperSprite;
            narrativeText.color = teller.textColor;

            string tellerName = string.Empty;
            // A name is shown only when the entity id prints as a non-empty string and a monster
            // config exists for it; otherwise the name stays empty and hidden.
            if (!string.IsNullOrEmpty(teller.entityId.ToString()))
            {
                Modules.Entity.MonsterConfigEntry monsterConfigEntry = GameEngine.Module<IEntityModule>().GetMonsterConfig(teller.entityId);
                if (monsterConfigEntry != null)
                {
                    tellerName = LocalizationManager.GetTermTranslation(monsterConfigEntry.MonsterName);
                }
            }
            
            tellerNameText.text = tellerName;
            tellerNameText.gameObject.SetActive(!string.IsNullOrEmpty(tellerName));

            
            tellerImage.gameObject.SetActive(true);
            narrativeText.gameObject.SetActive(true);
            centeredNarrativeText.gameObject.SetActive(false);
        }
        else
        {
            // No matching teller: the centered text replaces the portrait layout, with the default
            // paper.
            paperImage.sprite = defaultPaperSprite;
            tellerImage.gameObject.SetActive(false);
            narrativeText.gameObject.SetActive(false);
            tellerNameText.gameObject.SetActive(false);
            
            centeredNarrativeText.gameObject.SetActive(true);
        }
    }

    public void Update()
    {
        // Every key press or left click calls Next; Next ignores it until the intro has ended.
        if (Input.anyKeyDown || Input.GetMouseButtonDown(0))
        {
            Next();
        }
    }

    public void Next()
    {
        if (isScreenShown)
        {
            // With 3 pages the index goes 0, 1, 2 and the fourth press starts the outro. Clearing
            // isScreenShown stops later presses from firing Outro again.
            if (currentTextIndex < texts.Count -1)
            {
                currentTextIndex++;
                SetText(currentTextIndex);
            }
            else
            {
                isScreenShown = false;
                mainAnimator.SetTrigger("Outro");
            }
        }
    }

    private void SetText(int index)
    {
        narrativeText.text = texts[index];
        // Both text components get the page, so whichever layout InitScreen enabled shows it.
        centeredNarrativeText.text = texts[index];
    }

    private void ExtractTexts()
    {
        string localizedText = LocalizationManager.GetTermTranslation(currentNarrative.NarrativeTextLocId);
        // RemoveEmptyEntries drops empty pieces, so "A[NARRATIVE_BREAK][NARRATIVE_BREAK]B" gives
        // two pages, "A" and "B", and markers at either end add no blank page.
        var splittedText = localizedText.Split(new[] { "[NARRATIVE_BREAK]" }, StringSplitOptions.RemoveEmptyEntries);
        texts = new List<string>(splittedText);
    }

    private void AnimationStepReached(object sender, string trigger)
    {
        // These trigger names come from the animator's animation events.
        if (trigger.Equals("OutroEnd"))
        {
            OnCloseRequest();
        }

        if (trigger.Equals("IntroEnd"))
        {
            isScreenShown = true;
        }
    }
}

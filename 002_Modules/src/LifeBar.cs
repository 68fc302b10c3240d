/*
 * Drives a character's floating health bar: it shows HP as a fill ratio and text, pins itself to a
 * normalized point of its parent, and keeps a row of status icons in step with the owner's status
 * system. Assigning Owner subscribes UpdateStatus to the owner's status events and sets up the
 * stat displayer, so Awake must have run and Owner must be set before statuses change. OnDestroy
 * unsubscribes and unloads every loaded icon. Added statuses load their sprite in a coroutine
 * before an icon appears, and removed ones destroy the matching icon.
 */
using System.Collections;
using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Component.Generic;
using Core.Interface;
using Modules.Character;
using Modules.AlbeTiaStatus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LifeBar : MonoBehaviour
{
    [SerializeField]
    protected Image healthFill;
    [SerializeField]
    protected TextMeshProUGUI healthText;
    
    [SerializeField]
    protected GameObject statusBar;
    [SerializeField] 
    protected GameObject statusIconTemplate;
    [SerializeField]
    protected StatDisplayer acDisplayer;

    [SerializeField]
    protected TextMeshProUGUI hitChance;
    [SerializeField]
    protected GameObject hitIcon;

    protected RectTransform cachedTransform;
    
    protected BaseCharacter owner;
    public virtual BaseCharacter Owner
    {
        get
        {
            return owner;
        }
        set
        {
            owner = value;
            // Subscribes on the new owner only; OnDestroy removes the handler from whichever owner
            // is set at that time.
            owner.StatusSystem.OnStatusModified += UpdateStatus;
            SetupAcStatDisplayer();
        }
    }

    protected IIconModule iconModule;

    //-------- Monobehaviour and stuff similar to it --------

    public virtual void OnDestroy()
    {
        iconModule = null;
        
        // Icons still loading in a coroutine are not in the list yet, so only finished requests
        // are released here.
        foreach (var s in statusIcons)
        {
            s.request.Unload();
        }
        
        owner.StatusSystem.OnStatusModified -= UpdateStatus;

        owner = null;
    }

    protected virtual void Awake()
    {
        iconModule = GameEngine.Module<IIconModule>();
        cachedTransform = GetComponent<RectTransform>();
    }

    protected virtual void SetupAcStatDisplayer()
    {
        acDisplayer.SwitchHero(Owner);
    }

    //-------- Public methods --------
    
    public void UpdateHealthBar(int currentHp, int maxHp)
    {
        // Ratio of current to max: 30 of 40 gives a fill of 0.75, and the text reads 30/40 with
        // the slash and maximum greyed by TextMeshPro rich text.
        healthFill.fillAmount = (float)currentHp/(float)maxHp;
        healthText.text = currentHp + "<#999999>/" + maxHp + "</color>";

        // Keeps the status bar hidden while no status icon exists.
        statusBar.SetActive(statusIcons.Count > 0);
    }

    public void UpdateHealthBarPosition(Vector2 position)
    {
        // Y is flipped so the point is measured from the top: y 0.2 places the bar at anchor 0.8
        // of its parent.
        position.y = 1 - position.y;
        // Equal min and max anchors pin the rect to one point, and the zero anchored position puts
        // its pivot exactly on it.
        cachedTransform.anchorMin = position;
        cachedTransform.anchorMax = position;
        cachedTransform.anchoredPosition3D = Vector3.zero;
    }

    //-------- Status --------

    private List<IconHolder> statusIcons = new List<IconHolder>();
    /// <summary>
    /// Keeps a status icon's id, its sprite request and the spawned object together so removal can
    /// unload and destroy both.
    /// </summary>
    private class IconHolder
    {
        public IconId id;
        public IAssetRequest<Sprite> request;
        public GameObject go;
    }

    private void UpdateStatus(bool added, StatusInfo info)
    {
        // Hidden statuses are skipped both when added and when removed, so they never get an icon.
        if (info.Data.HideStatus)
        {
            return;
        }

        if (added)
        {
            StartCoroutine(LoadStatusIcon(info));
        }
        else
        {
            for (int i = 0; i < statusIcons.Count; i++)
            {
                IconHolder icon = statusIcons[i];
                // Only the first icon with the same id is removed per call; the break right after
                // removal stops the loop before it walks the shortened list.
                if (icon.id == info.Data.Icon)
                {
                    icon.request.Unload();
                    Destroy(icon.go);
                    statusIcons.Remove(icon);
                    break;
                }
            }
        }

        statusBar.SetActive(statusIcons.Count > 0);
    }
    
    private IEnumerator LoadStatusIcon(StatusInfo info)
    {
        IAssetRequest<Sprite> request = iconModule.GetIcon(info.Data.Icon);
        // Waits until the sprite request completes before building the icon.
        yield return request;
        
        GameObject go = Instantiate(statusIconTemplate);
        go.GetComponent<Image>().sprite = request.Asset;
        go.transform.SetParent(statusBar.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.transform.localScale = Vector3.one;
        // childCount already includes the new icon, so with children A, B and the new one it goes
        // to index 1, just before the child that was last; when it is the only child it takes
        // index 0.
        go.transform.SetSiblingIndex(statusBar.transform.childCount > 1 ? statusBar.transform.childCount - 2 : 0);

        var statusIcon = new IconHolder()
        {
            id = info.Data.Icon,
            request = request,
            go = go
        };

        go.GetComponent<ToolTipDisplayer>().InitWithStatus(info);

        statusIcons.Add(statusIcon);

        statusBar.SetActive(statusIcons.Count > 0);
    }

    public void ToggleHitChance(bool isEnabled, int values)
    {
        // completly hide hitchance no matter if there is valid value or not
        if (hitIcon == null)
        {
            return;
        }
        hitIcon.SetActive(isEnabled);
        if (isEnabled)
        {
            // A value of 75 shows as 75%; when disabled the previous text is left as it was.
            hitChance.text = string.Format("{0}%", values);
        }
    }
}

/*
 * Popup that asks the player to pick one of the choices in an EffectSelectionInfos. Show reads the
 * infos, sets text and icon, and adds one power-selector slot per attack spell or status choice.
 * Clicking a slot, or cancelling, reports an index through OnChoiceDone and sets choiceDone, which
 * blocks any further report. Input is only accepted after the show animation calls OnShowAnimDone,
 * or at once with ShowImmediate. Hide plays the out animation and waits for OnCloseAnimDone before
 * clearing the slots.
 */
using I2.Loc;
using Modules.AttackSpell;
using Modules.Inventory;
using Modules.AlbeTiaInput;
using Modules.AlbeTiaStatus;
using Core.DataTypes;
using Core.Interface;
using System.Collections;
using TMPro;
using UnityEngine;
using Modules.Character;

public class EffectSelectionPopup : MonoBehaviour, IScreen
{
    [Header("General")]
	[SerializeField] private IconItem icon;
    [SerializeField] private GameObject iconContainer;
    [SerializeField] private Animator animator;
    [SerializeField] private GameObject closeButton;
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private TextMeshProUGUI description;

    [Header("PowerSelector")]
    [SerializeField] private EncounterPowerSelector powerSelector;

    private EffectSelectionInfos infos;

    //Modules

    private IInputModule inputModule;

    //Anim
	private bool closeAnimDone;

    /// <summary>
    /// Starts true, so clicks and cancels are ignored until the show animation has finished.
    /// </summary>
    private bool choiceDone = true;

    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }

    public Coroutine Hide()
    {
        return StartCoroutine(WaitForCloseAnim());
    }

    private IEnumerator WaitForCloseAnim()
    {
        animator.SetTrigger("out");
        // Waits until the animation event calls OnCloseAnimDone; the slots are disposed only after
        // that.
        while ( !closeAnimDone )
            yield return null;

        animator.ResetTrigger("out");
        powerSelector.Dispose();
    }

    public void OnCloseAnimDone()
    {
        closeAnimDone = true;
    }

    public void HideImmediate()
    {
        powerSelector.Dispose();
    }

    public Coroutine Show(params object[] param)
    {
        inputModule = GameEngine.Module<IInputModule>();
        // param[0] must be an EffectSelectionInfos, or the cast throws.
        infos = (EffectSelectionInfos)param[0];

        closeButton.SetActive(infos.Cancelable);

        SetInfos();
        SetupPowerSelector();
        SetIcon();

        // No coroutine is returned, so callers have nothing to wait on.
        return null;
    }

    public void OnShowAnimDone()
    {
        choiceDone = false;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        // Clears slots left from an earlier show, drops any pending "out" trigger, and jumps to
        // idle so input is open without the intro animation.
        powerSelector.Dispose();
        animator.ResetTrigger("out");

        animator.SetTrigger("idle");
        choiceDone = false;

        return Show(param);
    }

    private void SetupPowerSelector()
    {
        for (int i = 0; i < infos.Choices.Count; i++)
        {
            object choice = infos.Choices[i];
            if (choice is IBaseAttackSpell)
            {
                // A per-iteration copy, so each click lambda reports its own index rather than the
                // loop's final value.
                int ID = i;
                // A hero's item power is shown as the first inventory item whose AttackSpellId
                // matches; if none matches, no slot is added for that choice.
                if ((choice as IBaseAttackSpell).PowerType == Core.Enum.EPowerType.Item && infos.Source is BaseHero)
                {
                    BaseHero infosSource = infos.Source as BaseHero;
                    IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
                    var items = inventoryModule.GetItemsInInventory(infosSource.InventoryId);

                    foreach (InventoryItem item in items)
                    {
                        if (item.ItemData.AttackSpellId == (choice as IBaseAttackSpell).Id)
                        {
                            powerSelector.AddDynamicSlot(item.ItemData, infos.Source, () => OnChoiceClick(ID), true);
                            break;
                        }
                    }
                }
                else
                {
                    powerSelector.AddDynamicSlot(choice as IBaseAttackSpell, infos.Source, () => OnChoiceClick(ID), true, true);
                }
            }
            // A choice that is neither an attack spell nor a StatusInfo gets no slot, but the
            // indices of later choices keep their place in Choices.
            if (choice is StatusInfo)
            {
                int ID = i;
                powerSelector.AddDynamicSlot(choice as StatusInfo, infos.Source, () => OnChoiceClick(ID), true);
            }
        }
    }

    private void SetInfos()
    {
        title.text = ScriptLocalization.Get(infos.TitleLoc);
        description.text = ScriptLocalization.Get(infos.DescriptionLoc);
    }

    private void SetIcon()
    {
        iconContainer.SetActive(infos.IconId != IconId.Invalid);
        if (infos.IconId != IconId.Invalid)
        {
            iconContainer.SetActive(true);
            icon.UpdateIcon(infos.IconId);
        }
    }

    void Update()
    {
        // On a cancelable popup, the end-phase input works like the close button once input is
        // open.
        if (infos.Cancelable && !choiceDone && inputModule.IsInputUsed(InputRef.EndPhase))
        {
            OnCloseClick();
        }
    }

    void OnChoiceClick(int index)
    {
        // Guards against a second result, such as two clicks in one frame.
        if (choiceDone)
            return;

        infos.OnChoiceDone(index);
        ClosePopup();
    }

    public void OnCloseClick()
    {
        if (choiceDone)
            return;

        infos.OnChoiceDone(-1);
        ClosePopup();
    }

    private void ClosePopup()
    {               
        // Only the flag is set here; Hide is not called.
        choiceDone = true;
    }
}

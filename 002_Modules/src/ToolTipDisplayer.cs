/*
 * Each InitWith call overwrites the stored tooltip type and a factory for the tooltip info, and
 * nothing is built until the pointer enters. That is when texts are translated and their dynamic
 * values filled. OnPointerEnter builds a fresh info from the factory and hands it to the screen
 * module's ToolTipSystem. Pointer exit and disabling both go through Remove, which the isDisplayed
 * flag guards. An InitWith call must come before the pointer enters, or entering does nothing.
 */
using System;
using Core.Interface;
using I2.Loc;
using Modules.AlbeTiaStatus;
using Modules.AttackSpell;
using Modules.Board;
using Modules.Character;
using Modules.Inventory;
using Modules.Screen;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows the tooltip of a spell, status, hero, enemy, item or locked slot while the pointer is over
/// this element. The last InitWith call decides what is shown; an item of null shows nothing.
/// </summary>
public class ToolTipDisplayer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private EDirection displayDirection = EDirection.Top;
    [SerializeField]
    private Vector2 offset;
    /// <summary>
    /// Formatted with the slot number and the unlock level.
    /// </summary>
    [SerializeField, LocId]
    private string slotUnlockTitle;
    [SerializeField, LocId]
    private string slotUnlockDescription;

    private ToolTipSystem.EToolTipType toolTipType;
    private Func<ToolTipInfo> createInfo;
    /// <summary>
    /// Set on enter and cleared in Remove; without it every exit or disable would call
    /// RemoveToolTip even when this element showed nothing.
    /// </summary>
    private bool isDisplayed;

    public EDirection DisplayDirection
    {
        // The factories read this field when they run, so a direction set after InitWith still
        // applies to the next display.
        set { displayDirection = value; }
    }

    /// <summary>
    /// A tooltip built from texts computed when it is shown.
    /// </summary>
    private sealed class TextToolTipInfo : ToolTipInfo
    {
        private readonly Func<string> title;
        private readonly Func<string> description;

        public TextToolTipInfo(Func<string> title, Func<string> description, Transform anchor, EDirection direction, Vector2 offset)
            : base(anchor, direction, offset)
        {
            this.title = title;
            this.description = description;
        }

        /// <summary>
        /// The delegate runs on each read, so a language change between reads yields the newly
        /// translated text.
        /// </summary>
        public override string Title => title();
        public override string Description => description();
    }

    public void InitWithSpell(Modules.AttackSpell.AttackSpell spell, BaseHero source)
    {
        InitWithTexts(
            () => LocUtil.ReplaceDynamicValues(LocalizationManager.GetTermTranslation(spell.Title), spell, source),
            () => LocUtil.ReplaceDynamicValues(LocalizationManager.GetTermTranslation(spell.Description), spell, source));
    }

    public void InitWithStatus(StatusInfo status)
    {
        InitWithTexts(
            () => LocUtil.ReplaceDynamicValues(LocalizationManager.GetTermTranslation(status.Data.TitleId), status),
            () => string.Empty);
    }

    public void InitWithHeroDetail(BaseHero hero)
    {
        InitWithTexts(
            () => LocalizationManager.GetTermTranslation(hero.NameLocId),
            () => LocalizationManager.GetTermTranslation(hero.DescriptionLocId));
    }

    public void InitWithEnemyDetail(BaseMonster monster)
    {
        toolTipType = ToolTipSystem.EToolTipType.EnemyDetailTooltip;
        // Enemies use their own tooltip type and info class instead of the generic text tooltip.
        createInfo = () => new EnemyDetailToolTipInfo(monster, transform, displayDirection, offset);
    }

    public void InitWithItemDetail(ItemData item, BaseHero source)
    {
        if (item == null)
        {
            // Clearing the factory stops the previous item's tooltip from appearing; the stale
            // toolTipType is harmless because OnPointerEnter returns before using it.
            createInfo = null;
            return;
        }

        InitWithTexts(
            () => LocUtil.ReplaceDynamicValues(LocalizationManager.GetTermTranslation(item.NameLocId), item, source),
            () => LocUtil.ReplaceDynamicValues(LocalizationManager.GetTermTranslation(item.DescriptionLocId), item, source));
    }

    public void InitWithSlotUnlockDetail(int slot, int unlockLevel)
    {
        InitWithTexts(
            () => string.Format(LocalizationManager.GetTermTranslation(slotUnlockTitle), slot, unlockLevel),
            () => string.Format(LocalizationManager.GetTermTranslation(slotUnlockDescription), slot, unlockLevel));
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (createInfo == null)
            return;

        isDisplayed = true;
        GameEngine.Module<IScreenModule>().ToolTipSystem.DisplayToolTip(toolTipType, createInfo());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Remove();
    }

    private void OnDisable()
    {
        // Keeps a deactivated element from leaving its tooltip on screen, since no pointer exit
        // may follow.
        Remove();
    }

    private void InitWithTexts(Func<string> title, Func<string> description)
    {
        toolTipType = ToolTipSystem.EToolTipType.GenericToolTip;
        createInfo = () => new TextToolTipInfo(title, description, transform, displayDirection, offset);
    }

    /// <summary>
    /// Only a tooltip this displayer showed is removed.
    /// </summary>
    private void Remove()
    {
        if (!isDisplayed)
            return;

        isDisplayed = false;
        GameEngine.Module<IScreenModule>().ToolTipSystem.RemoveToolTip();
    }
}

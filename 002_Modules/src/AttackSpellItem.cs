/*
 * Renders one attack spell as a selectable list entry. Init stores the spell, fills its localized
 * texts and numbers for the given hero, builds one token object per unit of action cost, reparents
 * the entry and starts loading its icon. Clicking select passes the spell to the callback given to
 * Init, and ToggleSpellSelection switches which buttons show. Init must run before OnSelectClick
 * or ToggleSpellSelection, since both read the stored spell. Dispose releases the icon before
 * destroying the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using I2.Loc;
using Modules.AttackSpell;
using Modules.Character;
using Modules.GamePhases;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AttackSpellItem : MonoBehaviour
{
    [SerializeField] private Button BoundButton;
    [SerializeField] private Button SelectedButton;
    [SerializeField] private Button SelectButton;
    [SerializeField] private IconItem spellIcon;
    [SerializeField] private TextMeshProUGUI spellName;
    [SerializeField] private TextMeshProUGUI spellDescription;
    [SerializeField] private TextMeshProUGUI spellTarget;
    [SerializeField] private TextMeshProUGUI spellSpecialEffects;
    [SerializeField] private TextMeshProUGUI spellAttackBonus;
    [SerializeField] private TextMeshProUGUI spellDamage;
    [SerializeField] private GameObject damageIcon;
    [SerializeField] private GameObject attackIcon;
    [SerializeField] private TextMeshProUGUI spellDamageMiss;
    [SerializeField] private GameObject costPanel;
    [SerializeField] private GameObject freeCostPanel;

    /// <summary>
    /// Looked up by action type when cost tokens are built; the first entry whose type matches
    /// supplies the prefab.
    /// </summary>
    [SerializeField] List<PhaseActionsDisplayer.ActionTokenVisual> actionTokenVisuals;

    [SerializeField] private RectTransform container;

    public AttackSpell Spell => spell;

    /// <summary>
    /// Set by Init and invoked with the stored spell on each select click.
    /// </summary>
    private Action<AttackSpell> onSpellSelection;

    private AttackSpell spell;

    public void Init(Transform parent, AttackSpell spellToDisplay, BaseHero source,
        Action<AttackSpell> onSpellSelection)
    {
        // Stored first because DisplaySpellInfo reads the spell through this field.
        spell = spellToDisplay;

        DisplaySpellInfo(source);
        DisplaySpellCost(spell);

        this.onSpellSelection = onSpellSelection;

        // Passing false keeps the entry's local position, rotation and scale instead of preserving
        // its world placement; scale is then forced to one.
        transform.SetParent(parent, false);
        transform.localScale = Vector3.one;
        
        if (spellIcon != null)
        {
            spellIcon.UpdateIcon(Spell.Icon);
        }
    }

    /// <summary>
    /// Every text goes through localization and then LocUtil.ReplaceDynamicValues with the spell
    /// and hero, so placeholders in the localized strings are filled in for that hero.
    /// </summary>
    protected void DisplaySpellInfo(BaseHero source)
    {
        spellName.text = LocUtil.ReplaceDynamicValues(ScriptLocalization.Get(Spell.Title), spell, source);
        spellDescription.text =
            LocUtil.ReplaceDynamicValues(ScriptLocalization.Get(Spell.Description), spell, source);
        spellTarget.text = LocUtil.ReplaceDynamicValues(ScriptLocalization.Get(Spell.TargetDescription), spell, source);
        spellSpecialEffects.text =
            LocUtil.ReplaceDynamicValues(ScriptLocalization.Get(Spell.SpecialEffectDescription), spell, source);

        // Auto-hit spells hide the attack icon and leave the bonus text untouched.
        attackIcon.SetActive(!spell.AutoHit);
        if (!spell.AutoHit)
        {
            var attackBonus = Spell.GetModifiedAttackBonus(source);
            // The sign is written explicitly in front of the absolute value: 3 gives "+3", -2
            // gives "-2" and 0 gives "+0".
            spellAttackBonus.text = (attackBonus >= 0 ? "+" : "-") + Mathf.Abs(attackBonus);
        }
        
        var damage = Spell.GetModifiedDamage(source, EHitResult.Hit);
        // The damage icon and number show only when damage on a hit is above zero; otherwise the
        // damage text keeps whatever it held before.
        damageIcon.SetActive(damage > 0);
        if (damage > 0)
        {
            spellDamage.text = Spell.GetModifiedDamage(source, EHitResult.Hit).ToString();
        }
        
        var damageOnMiss = Spell.GetModifiedDamage(source, EHitResult.Miss);
            
        // Cleared first so a spell with no miss damage shows nothing; a positive value is inserted
        // into the localized pattern.
        spellDamageMiss.text = string.Empty;
        if (damageOnMiss > 0)
        {
            spellDamageMiss.text = string.Format(I2.Loc.ScriptLocalization.Get("InGame/HUD/Powers/DamageMiss"), damageOnMiss);
        }
    }

    

    private void DisplaySpellCost(AttackSpell spell)
    {
        // A spell with no cost entries shows only the free panel and creates no tokens.
        var isFree = spell.Cost.Count == 0;
        costPanel.SetActive(!isFree);
        freeCostPanel.SetActive(isFree);

        if (isFree) return;
        // Each entry adds CostQuantity tokens of its type, so an AttackAction cost of 2 plus a
        // MoveAction cost of 1 gives three tokens; other cost types add none.
        foreach (AttackSpellCost cost in spell.Cost)
        {
            switch (cost.CostType)
            {
                case AttackSpellCost.ECostType.AttackAction:
                    CreateNewActionVisual(ActionTokenType.Action, false, cost.CostQuantity);
                    break;
                case AttackSpellCost.ECostType.MoveAction:
                    CreateNewActionVisual(ActionTokenType.Move, false, cost.CostQuantity);
                    break;
            }
        }
    }

    /// <summary>
    /// Instantiates quantity copies of the prefab for the action type. Each copy is parented under
    /// the container with its position and offsets zeroed, so it fills its anchors at unit scale. A
    /// quantity of zero or less creates nothing.
    /// </summary>
    private void CreateNewActionVisual(ActionTokenType action, bool isBonus, int quantity)
    {
        for (int i = 0; i < quantity; i++)
        {
            PhaseActionsDisplayer.ActionTokenVisual visual =
                actionTokenVisuals.FirstOrDefault(a => a.ActionType == action);
            GameObject visualObj = Instantiate(visual.Prefab);
            RectTransform rect = visualObj.GetComponent<RectTransform>();
            rect.SetParent(container);
            rect.anchoredPosition3D = Vector3.zero;
            rect.offsetMax = Vector2.zero;
            rect.offsetMin = Vector2.zero;
            rect.localScale = Vector3.one;
            // The entry is built only to initialize the token's visual as non-bonus and is not
            // kept.
            PhaseActionsDisplayer.ActionTokenEntry entry =
                new PhaseActionsDisplayer.ActionTokenEntry(action, visualObj.GetComponent<PhaseActionVisual>());
            entry.visual.Init(isBonus);
        }
    }

    public void OnSelectClick()
    {
        onSpellSelection.Invoke(Spell);
    }

    /// <summary>
    /// Default-subtype spells only turn the bound button on and leave the select buttons as they
    /// were; other subtypes hide the bound button and show either the select or the selected button
    /// according to isSelected.
    /// </summary>
    public void ToggleSpellSelection(bool isSelected)
    {
        if (Spell.PowerSubType == EPowerSubType.Default)
        {
            BoundButton.gameObject.SetActive(true);
        }
        else
        {
            BoundButton.gameObject.SetActive(false);
            SelectButton.gameObject.SetActive(!isSelected);
            SelectedButton.gameObject.SetActive(isSelected);
        }
    }

    /// <summary>
    /// Releases the icon's sprite request before the entry object is destroyed.
    /// </summary>
    public void Dispose()
    {
        spellIcon.Dispose();
        Destroy(gameObject);
    }
}

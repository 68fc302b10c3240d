/*
 * Keeps an on-screen combat log that turns game events into localized, colored text lines. Awake
 * subscribes one handler per event to static events and to the game phases module, and OnDestroy
 * removes them again. Each handler picks a localization term, fills placeholders such as [SOURCE],
 * [TARGET] and [ROLL_RESULT] with string.Replace, and passes the result to CreateTextObject.
 * CreateTextObject adds a prefab line under the layout, drops the oldest line past maxLines, and
 * scrolls to the bottom unless the pointer is over the log. The pointer handlers toggle the
 * scrollbar and that auto-scroll through a shared flag.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Enum;
using Core.Interface;
using static DiceRoller;
using I2.Loc;
using Modules.AttackSpell;
using Modules.Character;
using Modules.AlbeTiaStatus;
using Modules.Effect;
using Modules.Entity;
using Modules.GamePhases;
using Modules.Inventory;
using Modules.Quest;
using Modules.Reward;
using Modules.SpellCard;
using Modules.Traps;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HudConsole : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private GameObject layout;
    [SerializeField]
    private GameObject logTextPrefab;
    [SerializeField]
    private int maxLines = 30;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private GameObject scrollbarContainer;

    /// <summary>
    /// Spawned log lines, oldest first, so index 0 is always the next line to remove when trimming.
    /// </summary>
    private List<GameObject> logs = new List<GameObject>();
    /// <summary>
    /// Set while the pointer is over the log; it stops new lines from jumping the view back to the
    /// bottom while the player scrolls.
    /// </summary>
    private bool isCursorOver;

    private IGamePhasesModule gamePhasesModule;
    /// <summary>
    /// Awakes this instance.
    /// </summary>
	public void Awake()
	{
        // The module has to be fetched before the subscriptions below, because several of them
        // attach to its events.
        gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
        // Removes any child objects already under the layout, so the log starts empty.
        ClearItems();
        scrollbarContainer.SetActive(false);
        BaseCharacter.OnDamageGivenToCharacter += OnDamageGivenToCharacter;
        BaseCharacter.OnHealingDoneToCharacter += OnHealingDoneToCharacter;
        BaseCharacter.OnCharacterDie += OnCharacterDie;
        StatusSystem.OnEntityReceiveStatus += OnEntityReceiveStatus;
        StatusSystem.OnEntityRemoveStatus += OnEntityRemoveStatus;
        BaseEntity.OnEntityDodge += OnEntityDodge;
        BaseAttackSpell.OnAttackSpellCast += OnAttackSpellCast;
        BaseAttackSpell.OnAttackSpellComplete += OnAttackSpellComplete;
        gamePhasesModule.OnLootAquiredByHero  += OnLootAquiredByHero;
        gamePhasesModule.OnHealingSurgeQuantityChanged += OnHealingSurgeQuantityChanged;

        TrapEntity.OnTrapDisarm += OnTrapDisarm;
        TrapEntity.OnTrapTrigger += OnTrapTrigger;
        ComplexTrapEntity.OnTrapFailDisarm += OnTrapFailDisarm;
        TrapEntity.OnTrapDodge += OnTrapDodge;

        gamePhasesModule.OnPhaseStart += OnTurnBegin;

        ModifyHealingSurgeQuantityEffect.OnModifyHealingSurgeQuantityEffectRoll += OnModifyHealingSurgeQuantityEffectRoll;
        PoisonMushroomCollectableQuestItem.OnPoisonMushroomRoll += OnPoisonMushroomRoll;

        CastRandomSpellWhenKilled.OnSpellCardCast += OnSpellCardCast;
        FireShieldStatusEffect.OnFireShieldEffect += OnFireShieldEffect;

        LuckstoneStatusEffect.OnLuckstoneItemUsed += OnLuckstoneItemUsed;
        CancelEncounterEffect.OnCancelEncounter += OnCancelEncounter;

        BlockEncounterSpawnStatusEffect.OnEncounterBlockByItem += OnEncounterBlockByItem;
        BlockEntitySpawnStatusEffect.OnMonsterBlockByItem += OnMonsterBlockByItem;

        ConditionnalRefundStatusEffect.OnSpellRefundUse += OnSpellRefundUse;
        BlockMovementStatusEffect.OnMovementBlocked += OnMovementBlocked;

        gamePhasesModule.OnInitiativeRollLog += OnInitiativeRollLog;

        DestroyItemOnAttackMissStatusEffect.OnItemDestroyStatusEffect += OnItemDestroyStatusEffect;
        ModifyActionHeroPhaseStatusEffect.OnActionHeroPhaseGain += OnActionHeroPhaseGain;

        // The log stays hidden until OnTurnBegin sees the first hero phase start.
        layout.gameObject.SetActive(false);
    }


	/// <summary>
	/// Detaches every handler that Awake attached. Without this, the static events would keep a
	/// reference to this destroyed component and keep calling it.
	/// </summary>
	private void OnDestroy()
    {
        BaseCharacter.OnDamageGivenToCharacter -= OnDamageGivenToCharacter;
        BaseCharacter.OnHealingDoneToCharacter -= OnHealingDoneToCharacter;
        BaseCharacter.OnCharacterDie -= OnCharacterDie;
        StatusSystem.OnEntityReceiveStatus -= OnEntityReceiveStatus;
        StatusSystem.OnEntityRemoveStatus -= OnEntityRemoveStatus;
        gamePhasesModule.OnLootAquiredByHero -= OnLootAquiredByHero;
        gamePhasesModule.OnHealingSurgeQuantityChanged -= OnHealingSurgeQuantityChanged;

        BaseEntity.OnEntityDodge -= OnEntityDodge;
        BaseAttackSpell.OnAttackSpellCast -= OnAttackSpellCast;
        BaseAttackSpell.OnAttackSpellComplete -= OnAttackSpellComplete;

        TrapEntity.OnTrapDisarm -= OnTrapDisarm;
        TrapEntity.OnTrapTrigger -= OnTrapTrigger;
        ComplexTrapEntity.OnTrapFailDisarm -= OnTrapFailDisarm;
        TrapEntity.OnTrapDodge -= OnTrapDodge;

        gamePhasesModule.OnPhaseStart -= OnTurnBegin;


        ModifyHealingSurgeQuantityEffect.OnModifyHealingSurgeQuantityEffectRoll -= OnModifyHealingSurgeQuantityEffectRoll;
        PoisonMushroomCollectableQuestItem.OnPoisonMushroomRoll -= OnPoisonMushroomRoll;

        CastRandomSpellWhenKilled.OnSpellCardCast -= OnSpellCardCast;

        FireShieldStatusEffect.OnFireShieldEffect -= OnFireShieldEffect;

        LuckstoneStatusEffect.OnLuckstoneItemUsed -= OnLuckstoneItemUsed;
        CancelEncounterEffect.OnCancelEncounter -= OnCancelEncounter;

        BlockEncounterSpawnStatusEffect.OnEncounterBlockByItem -= OnEncounterBlockByItem;
        BlockEntitySpawnStatusEffect.OnMonsterBlockByItem -= OnMonsterBlockByItem;

        ConditionnalRefundStatusEffect.OnSpellRefundUse -= OnSpellRefundUse;
        BlockMovementStatusEffect.OnMovementBlocked -= OnMovementBlocked;

        gamePhasesModule.OnInitiativeRollLog -= OnInitiativeRollLog;

        DestroyItemOnAttackMissStatusEffect.OnItemDestroyStatusEffect -= OnItemDestroyStatusEffect;
        ModifyActionHeroPhaseStatusEffect.OnActionHeroPhaseGain -= OnActionHeroPhaseGain;
    }

    /// <summary>
    /// Only a HeroPhase shows the log. Nothing in this component hides it again after that.
    /// </summary>
    private void OnTurnBegin(IPhase phase)
    {
        if (phase is HeroPhase)
        {
            if(!layout.activeInHierarchy)
            {
                layout.gameObject.SetActive(true);
            }
        }
    }

    
    /// <summary>
    /// Fills the action-gain template with the translated status name, the number gained and the
    /// source's name and color.
    /// </summary>
    private void OnActionHeroPhaseGain(IEntity source, string statusName, int quantity)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Item/ActionGain/Text_ID");
        text = text.Replace("[STATUS]", LocalizationManager.GetTermTranslation(statusName));
        text = text.Replace("[QUANTITY]", quantity.ToString());
        text = text.Replace("[SOURCE]", GetSourceName(source));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(source));
        CreateTextObject(text);
    }
    
    private void OnItemDestroyStatusEffect(IEntity source, string itemName)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Item/ItemConsume/Text_ID");
        text = text.Replace("[ITEM_NAME]", LocalizationManager.GetTermTranslation(itemName));
        text = text.Replace("[SOURCE]", GetSourceName(source));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(source));
        CreateTextObject(text);
    }

    /// <summary>
    /// The roll value is written as-is into [ROLL_RESULT]. The source's name and log color fill the
    /// matching placeholders.
    /// </summary>
    private void OnInitiativeRollLog(IEntity source, int rollValue)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/InitiativeRoll/Text_ID");
        text = text.Replace("[ROLL_RESULT]", rollValue.ToString());
        text = text.Replace("[SOURCE]", GetSourceName(source));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(source));

        CreateTextObject(text);
    }

    private void OnMovementBlocked(string statusTitle, IEntity source)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/MoveCancel/Text_ID");
        text = text.Replace("[STATUS]", LocalizationManager.GetTermTranslation(statusTitle));
        text = text.Replace("[SOURCE]", GetSourceName(source));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(source));
        CreateTextObject(text);
    }

    /// <summary>
    /// Only the status and spell titles are filled in. This message has no source or target
    /// placeholders.
    /// </summary>
    private void OnSpellRefundUse(string statusTitle, AttackSpell spell)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/PowerRefund/Text_ID");
        text = text.Replace("[STATUS]", LocalizationManager.GetTermTranslation(statusTitle));
        text = text.Replace("[SPELL]", LocalizationManager.GetTermTranslation(spell.Title));
        CreateTextObject(text);
    }


    private void OnCancelEncounter(string spellNameLoc)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/EncounterCancel/Text_ID");
        text = text.Replace("[SPELL]", LocalizationManager.GetTermTranslation(spellNameLoc));
        CreateTextObject(text);
    }

    private void OnLuckstoneItemUsed(IEntity source)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Item/LuckStone/Text_ID");
        text = text.Replace("[SOURCE]", GetSourceName(source));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(source));
        CreateTextObject(text);
    }

    /// <summary>
    /// A null item is ignored, so no line is written when there is no item to name.
    /// </summary>
    private void OnEncounterBlockByItem(ItemData item)
    {
        if(item == null)
        {
            return;
        }
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Item/CancelEncounter/Text_ID");
        text = text.Replace("[ITEM]", LocalizationManager.GetTermTranslation(item.NameLocId));
        CreateTextObject(text);
    }

    private void OnMonsterBlockByItem(ItemData item)
    {
        if (item == null)
        {
            return;
        }
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Item/CancelMonster/Text_ID");
        text = text.Replace("[ITEM]", LocalizationManager.GetTermTranslation(item.NameLocId));
        CreateTextObject(text);
    }

    /// <summary>
    /// Events with no source write no line. When a dice result is present, the dice variant of the
    /// template replaces the plain one and shows the base roll.
    /// </summary>
    private void OnTrapDisarm(IEntity source, DiceRollResult diceResult)
    {
        if(source == null)
        {
            return;
        }
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Trap/Disarm/Text_ID");
        if (diceResult != null)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Trap/Disarm/DiceRoll/Text_ID");
            text = text.Replace("[ROLL_RESULT]", diceResult.baseRollValue.ToString());
        }
        text = text.Replace("[SOURCE]", GetSourceName(source));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(source));

        CreateTextObject(text);
    }

    /// <summary>
    /// The template is chosen in order, and each later check overwrites the earlier one. The plain
    /// or dice trigger text is the default. An effect count of 0 switches to the no-effect text. A
    /// positive count on a ComplexTrapEntity switches to the complex text with the trap name. For
    /// example, effectCount 2 on a simple trap with a base roll of 14 keeps "Trigger/DiceRoll" and
    /// shows 14.
    /// </summary>
    private void OnTrapTrigger(IEntity source, TrapEntity trap, int effectCount, DiceRollResult diceResult)
    {
        if (source == null)
        {
            return;
        }
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Trap/Trigger/Text_ID");
        if (diceResult != null)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Trap/Trigger/DiceRoll/Text_ID");
            text = text.Replace("[ROLL_RESULT]", diceResult.baseRollValue.ToString());
        }
        if(effectCount == 0)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Trap/TriggerNoEffect/Text_ID");
            if (diceResult != null)
            {
                text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Trap/TriggerNoEffect/DiceRoll/Text_ID");
                text = text.Replace("[ROLL_RESULT]", diceResult.baseRollValue.ToString());
            }
        }
        // A positive count on a non-complex trap falls through and keeps the template chosen
        // above.
        if (effectCount > 0 && trap is ComplexTrapEntity)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Trap/TriggerComplex/Text_ID");
            if (diceResult != null)
            {
                text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Trap/TriggerComplex/DiceRoll/Text_ID");
                text = text.Replace("[ROLL_RESULT]", diceResult.baseRollValue.ToString());
            }
            text = text.Replace("[TRAP_NAME]", LocalizationManager.GetTermTranslation(trap.TrapName));
        }
        text = text.Replace("[SOURCE]", GetSourceName(source));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(source));
        CreateTextObject(text);
    }

    /// <summary>
    /// Unlike OnTrapDisarm, this reads diceResult.baseRollValue without checking diceResult first.
    /// </summary>
    private void OnTrapFailDisarm(IEntity source, TrapEntity trap, DiceRollResult diceResult)
    {
        if (source == null)
        {
            return;
        }
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Trap/DisarmFailed/Text_ID");
        text = text.Replace("[ROLL_RESULT]", diceResult.baseRollValue.ToString());
        text = text.Replace("[TRAP_NAME]", LocalizationManager.GetTermTranslation(trap.TrapName));
        text = text.Replace("[SOURCE]", GetSourceName(source));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(source));
        CreateTextObject(text);
    }

    private void OnTrapDodge(IEntity source)
    {
        if (source == null)
        {
            return;
        }
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Trap/Dodge/Text_ID");
        text = text.Replace("[SOURCE]", GetSourceName(source));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(source));

        CreateTextObject(text);
    }

    /// <summary>
    /// A change of 0 writes nothing. When a hero is given, the "use" text naming that hero is
    /// written whatever the sign. Without a hero, the sign picks the lose text (negative) or gain
    /// text (positive). The amount itself is never shown.
    /// </summary>
    private void OnHealingSurgeQuantityChanged(BaseHero hero, int quantity)
    {
        var text = string.Empty;
        if (quantity == 0)
        {
            return;
        }
        if (hero != null)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/HealingSurge/Use/Text_ID");
            text = text.Replace("[TARGET]", GetSourceName(hero));
            text = text.Replace("[COLOR_TARGET]", GetSourceColor(hero));
        }
        else if (quantity < 0)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/HealingSurge/Lose/Text_ID");
        }
        else
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/HealingSurge/Gain/Text_ID");
        }
        CreateTextObject(text);
    }

    /// <summary>
    /// Statuses flagged HideStatus write no line. The harmful template is the default and is
    /// replaced when the status is benefic.
    /// </summary>
    private void OnEntityReceiveStatus(IEntity target, StatusData status)
    {
        if (status.HideStatus)
        {
            return;
        }
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Status/Harmful/Receive/Text_ID");
        if (status.Benefic)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Status/Benefic/Receive/Text_ID");
        }
        text = text.Replace("[STATUS]", LocalizationManager.GetTermTranslation(status.TitleId));
        text = text.Replace("[TARGET]", GetSourceName(target));
        text = text.Replace("[COLOR_TARGET]", GetSourceColor(target));
        CreateTextObject(text);
    }

    /// <summary>
    /// Same selection as OnEntityReceiveStatus, using the removal templates.
    /// </summary>
    private void OnEntityRemoveStatus(IEntity target, StatusData status)
    {
        if (status.HideStatus)
        {
            return;
        }
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Status/Harmful/Remove/Text_ID");
        if (status.Benefic)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Status/Benefic/Remove/Text_ID");
        }
        text = text.Replace("[STATUS]", LocalizationManager.GetTermTranslation(status.TitleId));
        text = text.Replace("[TARGET]", GetSourceName(target));
        text = text.Replace("[COLOR_TARGET]", GetSourceColor(target));
        CreateTextObject(text);
    }

    /// <summary>
    /// The no-target text is the default. Only a target that is a BaseCharacter switches to the
    /// text that names and colors the target.
    /// </summary>
    private void OnFireShieldEffect(IEntity source, IEntity target)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Spell/FireShield/NoTarget/Text_ID");
        if (target is BaseCharacter)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Spell/FireShield/Text_ID");
            text = text.Replace("[TARGET]", GetSourceName(target));
            text = text.Replace("[COLOR_TARGET]", GetSourceColor(target));
        }
        text = text.Replace("[SOURCE]", GetSourceName(source));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(source));

        CreateTextObject(text);
    }

    /// <summary>
    /// Deaths caused by a FakeEntity or a TrapEntity use templates without a source. Any other
    /// source is named and colored. The target is filled in for every case.
    /// </summary>
    private void OnCharacterDie(BaseCharacter target, IEntity source)
    {
        var text = string.Empty;
        if (source is FakeEntity)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Die/Encounter/Text_ID");
        }
        else if (source is TrapEntity)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Die/Trap/Text_ID");
        }
        else
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Die/Text_ID");
            text = text.Replace("[SOURCE]", GetSourceName(source));
            text = text.Replace("[COLOR_SOURCE]", GetSourceColor(source));
        }
        text = text.Replace("[TARGET]", GetSourceName(target));
        text = text.Replace("[COLOR_TARGET]", GetSourceColor(target));
        CreateTextObject(text);
    }


	

    /// <summary>
    /// Senders that are not a BaseAttackSpell are ignored. The checks run in priority order: hidden
    /// spells write nothing, then item spells, spells from a FakeEntity, spells from a TrapEntity
    /// and action spells each go to their own logger. Only the remaining spells reach the
    /// per-target cast text below.
    /// </summary>
    private void OnAttackSpellCast(object sender)
    {
        var spell = sender as BaseAttackSpell;
        if (spell != null)
        {
            if (spell.IsSpellHidden)
            {
                return;
            }
            if (spell.IsItemSpell)
            {
                LogItemUse(spell);
            }
            else if(spell.Source is FakeEntity)
            {
                LogEncounterSpell(spell);
            }
            else if (spell.Source is TrapEntity)
            {
                LogTrapSpell(spell);
            }
            else if (spell.IsActionSpell)
            {
                LogActionSpell(spell);
            }
            else
            {
                // Physical attacks swap the generic cast template for their own, before the shared
                // source and spell placeholders are filled.
                var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Spell/Cast/Text_ID");
                if(spell.IsPhysicalAttack)
                {
                    text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Spell/PhysicalAttack/Text_ID");
                }
                text = text.Replace("[SOURCE]", GetSourceName(spell.Source));
                text = text.Replace("[COLOR_SOURCE]", GetSourceColor(spell.Source));
                text = text.Replace("[SPELL]", LocalizationManager.GetTermTranslation(spell.Title));
                // One line is written per target, each from a fresh copy so the shared template
                // keeps its target placeholders. A spell with no targets writes no line here.
                foreach (IEntity target in spell.Targets)
                {
                    var textCopy = text.Replace("[COLOR_TARGET]", GetSourceColor(target));
                    CreateTextObject(textCopy.Replace("[TARGET]", GetSourceName(target)));
                }
            }
        }
    }

    /// <summary>
    /// Action spells produce a single line with no target, whatever Targets holds.
    /// </summary>
    private void LogActionSpell(BaseAttackSpell spell)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Spell/ActionSpell/Text_ID");
        text = text.Replace("[SOURCE]", GetSourceName(spell.Source));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(spell.Source));
        text = text.Replace("[SPELL]", LocalizationManager.GetTermTranslation(spell.Title));
        CreateTextObject(text);
    }

    private void OnSpellCardCast(object sender)
    {
    }

    /// <summary>
    /// Trap and encounter spells are logged only by spell title, with no source or target.
    /// </summary>
    private void LogTrapSpell(BaseAttackSpell spell)
    {
        var text =  LocalizationManager.GetTermTranslation("InGame/HUD/Log/Spell/Trap/Text_ID");
        text = text.Replace("[SPELL]", LocalizationManager.GetTermTranslation(spell.Title));
        CreateTextObject(text);
    }

    private void LogEncounterSpell(BaseAttackSpell spell)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Spell/Encounter/Text_ID");
        text = text.Replace("[SPELL]", LocalizationManager.GetTermTranslation(spell.Title));
        CreateTextObject(text);
    }

    /// <summary>
    /// The template depends on whether the spell has targets. Lines are still written once per
    /// target in the loop below.
    /// </summary>
    private void LogItemUse(BaseAttackSpell spell)
    {
        var text = string.Empty;
        if (spell.Targets.Count == 0)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Item/Base/Text_ID");
        }
        else
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Item/Target/Text_ID");
        }
        
        text = text.Replace("[SOURCE]", GetSourceName(spell.Source));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(spell.Source));
        // The item name comes from the caster's current item, so the cast requires Source to be a
        // BaseHero. Any other source type throws InvalidCastException here.
        var itemName = LocalizationManager.GetTermTranslation(((BaseHero)spell.Source).CurrentItemData.NameLocId);
        text = text.Replace("[ITEM]", itemName);

        foreach (IEntity target in spell.Targets)
        {
            var textCopy = text.Replace("[COLOR_TARGET]", GetSourceColor(target));
            CreateTextObject(textCopy.Replace("[TARGET]", GetSourceName(target)));
        }
    }

    /// <summary>
    /// Logs one line for each attack roll after a spell resolves. Hidden spells, auto-hit spells
    /// and hero spells that auto-cast on self write nothing.
    /// </summary>
    private void OnAttackSpellComplete(object sender, List<HitResults> hitResults)
    {
        var spell = sender as BaseAttackSpell;
        if (spell != null)
        {
            if(spell.IsSpellHidden || spell.AutoHit)
            {
                return;
            }
            if (spell is HeroAttackSpell && ((HeroAttackSpell)spell).AutoCastOnSelf)
            {
                return;
            }
            // The source is filled into the base template first. If the source is a FakeEntity or
            // a TrapEntity, the text is replaced afterwards by a template that has no source
            // placeholders.
            var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Attack/Base/Text_ID");
            text = text.Replace("[SOURCE]", GetSourceName(spell.Source));
            text = text.Replace("[COLOR_SOURCE]", GetSourceColor(spell.Source));

            if (spell.Source is FakeEntity)
            {
                text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Attack/Encounter/Text_ID");
            }
            else if (spell.Source is TrapEntity)
            {
                text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Attack/TrapDieRoll/Text_ID");
            }

            // Lines are ordered by occurrence, then by target. For example, LogicOccurences 2 with
            // two hit results gives up to four lines. Each target's Results list must hold at
            // least LogicOccurences entries, otherwise indexing by i goes out of range.
            for (int i = 0; i < spell.LogicOccurences; i++)
            {
                foreach (HitResults hitResult in hitResults)
                {
                    DiceRollResult diceRollResult = hitResult.Results[i];
                    // Rolls whose base value is 0 or less write no line.
                    if(diceRollResult.baseRollValue > 0)
                    {
                        var textCopy = text.Replace("[ROLL_RESULT]", diceRollResult.baseRollValue.ToString());
                        textCopy = textCopy.Replace("[COLOR_TARGET]", GetSourceColor(hitResult.Target));
                        CreateTextObject(textCopy.Replace("[TARGET]", GetSourceName(hitResult.Target)));
                    }
                }
            }
        }
    }

    private void OnPoisonMushroomRoll(int roll)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Attack/MushroomDieRoll/Text_ID");
        text = text.Replace("[ROLL_RESULT]", roll.ToString());
        CreateTextObject(text);
    }

    /// <summary>
    /// The fail text is the default. On success, the current healing surge count picks between the
    /// normal success text and the text for having no surges left; a count of 0 picks the no-left
    /// text.
    /// </summary>
    private void OnModifyHealingSurgeQuantityEffectRoll(int roll, bool success)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Attack/Encounter/DeathCurse/Fail/Text_ID");
        if (success)
        {
            bool hasSurgeLeft = GameEngine.Module<IGamePhasesModule>().HealingSurgeNb != 0;
            if (hasSurgeLeft)
            {
                text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Attack/Encounter/DeathCurse/Success/Text_ID");
            }
            else
            {
                text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Attack/Encounter/DeathCurse/Success_NoLeft/Text_ID");
            }
        }
        text = text.Replace("[ROLL_RESULT]", roll.ToString());
        CreateTextObject(text);
    }

    /// <summary>
    /// The normal or critical template is chosen first from the hit result. A mushroom, trap or
    /// encounter source then replaces it. For example, a critical hit from a TrapEntity still shows
    /// the trap text. Only the damage and the target are filled in.
    /// </summary>
    private void OnDamageGivenToCharacter(DiceRollResult rollResult, int damage, IEntity source, BaseCharacter target)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Attack/NormalResult/Text_ID");
        if (rollResult.hitResult == EHitResult.CriticalHit)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Attack/CriticalResult/Text_ID");
        }

        if(source is PoisonMushroomCollectableQuestItem)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Attack/Mushroom/Text_ID");
        }
        else if (source is TrapEntity)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Attack/Trap/Text_ID");
        }
        else if (source is FakeEntity)
        {
            text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/AttackDamage/Encounter/Text_ID");
        }

        text = text.Replace("[DAMAGE_NUMBER]", damage.ToString());
        text = text.Replace("[TARGET]", GetSourceName(target));
        text = text.Replace("[COLOR_TARGET]", GetSourceColor(target));

        CreateTextObject(text);
    }

    /// <summary>
    /// Looks up the item's data in the inventory module to get its rarity and name. The Common text
    /// is set before the switch, so any rarity not listed also uses it.
    /// </summary>
    private void OnLootAquiredByHero(BaseHero baseHero, ItemLoot itemLoot)
    {
        var itemData = GameEngine.Module<IInventoryModule>().GetItemData(itemLoot.ItemId);
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Loot/Common/Text_ID");
        switch (itemData.Rarity)
        {
            case ERarity.Common:
                text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Loot/Common/Text_ID");
                break;
            case ERarity.Uncommon:
                text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Loot/Uncommon/Text_ID");
                break;
            case ERarity.Rare:
                text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Loot/Rare/Text_ID");
                break;
            case ERarity.VeryRare:
                text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Loot/VeryRare/Text_ID");
                break;
            case ERarity.Legendary:
                text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Loot/Legendary/Text_ID");
                break;
        }
        text = text.Replace("[SOURCE]", GetSourceName(baseHero));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(baseHero));
        text = text.Replace("[ITEM_NAME]", LocalizationManager.GetTermTranslation(itemData.NameLocId));

        CreateTextObject(text);
    }

    private void OnEntityDodge(BaseEntity entity)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Attack/Dodge/Text_ID");
        text = text.Replace("[SOURCE]", GetSourceName(entity));
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(entity));
        CreateTextObject(text);
    }

    /// <summary>
    /// The healed character fills the [SOURCE] placeholders here, not [TARGET].
    /// </summary>
    private void OnHealingDoneToCharacter(BaseCharacter target, int healing)
    {
        var text = LocalizationManager.GetTermTranslation("InGame/HUD/Log/Healing/Text_ID");
        text = text.Replace("[SOURCE]", GetSourceName(target));
        text = text.Replace("[HP_NUMBER]", healing.ToString());
        text = text.Replace("[COLOR_SOURCE]", GetSourceColor(target));

        CreateTextObject(text);
    }

    /// <summary>
    /// Heroes that have a config entry use its log color as a "#RRGGBB"-style rich text color. Any
    /// other entity, including one without a hero config, gets white "#FFFFFF".
    /// </summary>
    private string GetSourceColor(IEntity source)
    {
        HeroConfigEntry heroConfig = HeroUtil.GetHeroConfig(source.Id);
        if (heroConfig != null)
        {
            return "#" + heroConfig.LogColorHex;
        }
        return "#FFFFFF";
    }

    /// <summary>
    /// Characters use their translated name, or the GameObject name when the translation is null or
    /// empty. Collectable quest items use their translated NameLoc. Any other entity gives an empty
    /// string, so its placeholder disappears from the line.
    /// </summary>
    private string GetSourceName(IEntity source)
    {
        string heroName = string.Empty;
        if(source is BaseCharacter)
        {
            heroName = LocalizationManager.GetTermTranslation(((BaseCharacter)source).NameLocId);
            if (string.IsNullOrEmpty(heroName))
            {
                heroName = ((BaseCharacter)source).name;
            }
        }
        if(source is CollectableQuestItem)
        {
            heroName = LocalizationManager.GetTermTranslation(((CollectableQuestItem)source).NameLoc);
        }
        return heroName;
    }

    /// <summary>
    /// Without a prefab, the line is dropped and nothing is added to logs.
    /// </summary>
    private void CreateTextObject(string text)
    {
        if(logTextPrefab == null)
        {
            return;
        }
        var newText = Instantiate(logTextPrefab);
        // SetParent keeps the world transform by default, so the scale and local position are
        // reset afterwards to fit the layout.
        newText.transform.SetParent(layout.transform);
        newText.transform.localScale = Vector3.one;
        newText.transform.localPosition = Vector3.zero;
        var textObject = newText.GetComponent<TextMeshProUGUI>();
        textObject.text = text;
        logs.Add(newText);
        // Only one line is removed per call, so the list goes from maxLines + 1 back to maxLines.
        // With maxLines 30, the 31st line removes the oldest one.
        if (logs.Count > maxLines)
        {
            var deletedItem = logs[0];
            logs.RemoveAt(0);
            // DestroyImmediate removes the line at once instead of at the end of the frame, so the
            // layout no longer holds it when it is next rebuilt.
            DestroyImmediate(deletedItem);
        }
        if (!isCursorOver)
        {
            // Unity cannot start a coroutine on an inactive or disabled behaviour, so the scroll
            // is skipped in that case.
            if (isActiveAndEnabled)
            {
                StartCoroutine(ForceScrollViewToBottom());
            }
        }
    }

    /// <summary>
    /// Destroy is deferred until the end of the frame, but logs is cleared at once, so later
    /// trimming never touches these children.
    /// </summary>
    private void ClearItems()
    {
        foreach (Transform child in layout.transform)
        {
            if(child != null)
            {
                Destroy(child.gameObject);
            }
        }

        logs.Clear();
    }

    /// <summary>
    /// Shows the scrollbar and pauses the auto-scroll while the pointer is over the log.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        scrollbarContainer.SetActive(true);
        isCursorOver = true;
    }

    /// <summary>
    /// Snaps back to the newest line when the pointer leaves, because lines added while hovering
    /// did not scroll.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        StartCoroutine(ForceScrollViewToBottom());
        scrollbarContainer.SetActive(false);
        isCursorOver = false;
    }

    /// <summary>
    /// Waits two frames before scrolling, giving the layout time to resize the content to include
    /// new lines. A normalized position of 0 is the bottom of the scroll view.
    /// </summary>
    private IEnumerator ForceScrollViewToBottom()
    {
        yield return null;
        yield return null;
        scrollRect.verticalNormalizedPosition = 0f;
    }
}

/*
 * Builds a row of action visuals from a HeroPhase's token events, picking each prefab by token
 * type from the inspector list. Init clears the row and rebuilds it with default sprites. An added
 * token appends one visual with the bonus sprite, and a used token marks the first unused visual
 * of the same type. Every visual is tracked in entries, which RemoveTokens disposes and empties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Modules.GamePhases;
using UnityEngine;

public class PhaseActionsDisplayer : MonoBehaviour
{
    /// <summary>
    /// Inspector pairing of a token type with the prefab spawned for it.
    /// </summary>
    [Serializable]
    public class ActionTokenVisual
    {
        [SerializeField] private ActionTokenType actionType;
        [SerializeField] private GameObject prefab;

        public GameObject Prefab => prefab;
        public ActionTokenType ActionType => actionType;
    }

    /// <summary>
    /// Runtime record of a spawned visual and the type it was created for, used to match later use
    /// events.
    /// </summary>
    public class ActionTokenEntry
    {

        public ActionTokenType actionType;
        public PhaseActionVisual visual;

        public ActionTokenEntry(ActionTokenType actionType, PhaseActionVisual visual)
        {
            this.actionType = actionType;
            this.visual = visual;
        }
    }

    #region Editor

    [SerializeField] private List<ActionTokenVisual> actionTokenVisuals;
    [SerializeField] private RectTransform container;
    #endregion

    #region var

    private List<ActionTokenEntry> entries = new List<ActionTokenEntry>();

    #endregion

    public void RegisterHeroPhaseToActionsDisplay(HeroPhase heroPhase)
    {
        heroPhase.OnActionTokensInitEvent += OnActionsInit;
        heroPhase.OnActionTokenAddedEvent += OnActionTokenAdded;
        heroPhase.OnActionTokenUsedEvent += OnActionTokenUsed;
    }

    public void UnregisterHeroPhaseToActionsDisplay(HeroPhase heroPhase)
    {
        heroPhase.OnActionTokensInitEvent -= OnActionsInit;
        heroPhase.OnActionTokenAddedEvent -= OnActionTokenAdded;
        heroPhase.OnActionTokenUsedEvent -= OnActionTokenUsed;
    }

    /// <summary>
    /// Needs a prefab entry for the token's type; when types repeat in the list, the first match
    /// wins.
    /// </summary>
    private void CreateNewActionVisual(ActionToken action, bool isBonus)
    {
        // Get visual
        ActionTokenVisual actionVisual = actionTokenVisuals.FirstOrDefault(a => a.ActionType == action.Type);

        // Instantiate action prefab
        GameObject actionGO = Instantiate(actionVisual.Prefab);

        RectTransform actionRect = actionGO.GetComponent<RectTransform>();

        // Add it as a child to container
        actionRect.SetParent(container);

        // Zeroes only the anchored z after reparenting, keeping x and y.
        Vector3 Pos = actionRect.anchoredPosition3D;
        Pos.z = 0;
        actionRect.anchoredPosition3D = Pos;
        actionRect.localScale = Vector3.one;

        ActionTokenEntry entry = new ActionTokenEntry(action.Type, actionGO.GetComponent<PhaseActionVisual>());
        entry.visual.Init(isBonus);
        entries.Add(entry);
    }

    #region callbacks

    private void OnActionsInit(List<ActionToken> actions)
    {
        RemoveTokens();

        for (int i = 0; i < actions.Count; i++)
        {
            CreateNewActionVisual(actions[i], false);
        }
    }

    /// <summary>
    /// Matches on the token's own type; e.g. with visuals [Move, Action, Action], two Action uses
    /// mark the second entry and then the third.
    /// </summary>
    private void OnActionTokenUsed(ActionToken actionToken, ActionTokenType actionType)
    {
        ActionTokenEntry entry = entries.FirstOrDefault(e => !e.visual.Used && e.actionType == actionToken.Type);

        if (entry != null)
        {
            entry.visual.UseAction();
        }
    }

    /// <summary>
    /// Compares by position, from the end: with entries [Move, Action, Action] and actions [Move,
    /// Action], index 2 has no counterpart and is marked used. A type mismatch at an earlier index
    /// is marked too.
    /// </summary>
    private void OnActionTokenUpdate(List<ActionToken> actions)
    {
        for (int i = entries.Count -1; i >= 0; i--)
        {
            if(actions.Count <= i || entries[i].actionType != actions[i].Type)
            {
                entries[i].visual.UseAction();
            }
        }
    }

    #endregion

    private void OnActionTokenAdded(ActionToken action)
    {
        CreateNewActionVisual(action, true);
    }

    /// <summary>
    /// The list is cleared after disposal so later events only see new entries.
    /// </summary>
    private void RemoveTokens()
    {
        foreach (var item in entries)
        {
            item.visual.Dispose();
        }

        entries.Clear();
    }
}

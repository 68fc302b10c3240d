/*
 * Lets the current hero repeat its last used attack spell on a second target picked from the
 * board. Targets are computed from the hero's square using the spell's side, range and
 * line-of-sight settings. If any exist they are highlighted in red, square clicks go to OnClick,
 * and the coroutine waits until a target is set. It then removes the highlight, click handler and
 * selector before casting. With no target, a configured animation trigger plays instead. myArgs
 * and heroAttackSpell must be set before GetSpellTargets runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AttackSpell;
using Modules.Board;
using Modules.Character;
using Modules.Effect;
using UnityEngine;

public class PerformLastAttackSpell : BaseEffect
{
    [SerializeField] string noTargetAnimationTrigger;

    private UsableHeroAttackSpell heroAttackSpell;
    private IEntity secondaryTarget;
    private BaseEffectArgs myArgs;
    private List<GridZoneHighlight> attackableGridZoneHighlight = new List<GridZoneHighlight> ();

    public override IEnumerator PerformEffect(BaseEffectArgs args = null)
    {
        myArgs = args;
        IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule> ();
        heroAttackSpell = gamePhasesModule.CurrentHero.LastAttackUsed;
        List<IEntity> availableTargets = GetSpellTargets ();
        if (availableTargets.Count > 0) {
            ShowAvailableTargets();
            gamePhasesModule.SquareRaySelector.OnClick += OnClick;
            gamePhasesModule.ActivateSquareSelector();
            // A single valid target is picked at once, so the wait loop ends on its first check,
            // and the click handler and selector are still cleaned up below.
            if (availableTargets.Count == 1) {
                secondaryTarget = availableTargets[0];
            }
            while (secondaryTarget == null) {
                yield return null;
            }
            HideAvailableTargets();
            gamePhasesModule.SquareRaySelector.OnClick -= OnClick;
            gamePhasesModule.DeactivateSquareSelector();
            myArgs.Source.SetLookAtTarget (secondaryTarget.Position);
            yield return heroAttackSpell.UseAttackSpell (myArgs.Source, new List<IEntity> () { secondaryTarget }, null);
            // Reset so the next run waits for a new choice instead of reusing this target.
            secondaryTarget = null;
        } else {
            myArgs.Source.SetAnimatorTrigger(noTargetAnimationTrigger);
        }
        yield break;

    }

    private void HideAvailableTargets()
    {
        
        GridManager gridManager = GameEngine.Module<IGamePhasesModule> ().GridManager;
        foreach (GridZoneHighlight zone in attackableGridZoneHighlight) {
            gridManager.RemoveHighlightedZone (zone);
        }
        attackableGridZoneHighlight.Clear ();
    }

    private void ShowAvailableTargets()
    {
        IBoardModule board = GameEngine.Module<IBoardModule> ();
        List<IEntity> availableTargets = GetSpellTargets ();
        List<SquareId> availableSquares = new List<SquareId> ();
        foreach (IEntity target in availableTargets) {
            // Collects every square each target occupies, without duplicates, so entities spanning
            // several squares are highlighted in full within one red zone.
            List<SquareId> squares = PathfindingUtil.GetEntityOwnedSquares (target, board.GetSquareIdFromEntity (target));
            foreach (SquareId square in squares) {
                if (!availableSquares.Contains (square)) {
                    availableSquares.Add (square);
                }
            }
        }

        IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule> ();
        GridZoneHighlight newZone = gamePhasesModule.GridManager.HighlightZone (availableSquares.ToArray (), gamePhasesModule.Config.moveHighlight, Color.red);
        attackableGridZoneHighlight.Add (newZone);
    }

    private void OnClick (SquareId obj)
    {
        IBoardModule board = GameEngine.Module<IBoardModule> ();
        List<IEntity> availableTargets = GetSpellTargets ();
        foreach (IEntity target in availableTargets) {
            // Matches the clicked square against the square the board reports for each target; the
            // first match wins.
            if (board.GetSquareIdFromEntity(target) == obj) {
                secondaryTarget = target;
                break;
            }
        }
    }

    /// <summary>
    /// Accepts the entity only if it is currently a valid spell target.
    /// </summary>
    private void OnTargetSelected(IEntity target)
    {
        List<IEntity> availableTargets = GetSpellTargets ();
        if (availableTargets.Contains (target)) {
            secondaryTarget = target;
        }
    }

    public List<IEntity> GetSpellTargets ()
    {
        List<IEntity> spellTargets = new List<IEntity> ();
        IBoardModule boardModule = GameEngine.Module<IBoardModule> ();
        SquareId squareId = boardModule.GetSquareIdFromEntity (myArgs.Source);
        TargetValidation targetValidation = new TargetValidation (heroAttackSpell.TargetSide);

        PathfindingTargetArgs targetArgs = new PathfindingTargetArgs();
        // A move range of 0 keeps the search at the source's own square, so only targets reachable
        // from where the hero stands are returned.
        targetArgs.moveRange = new PathfindingRange(0, EDistanceUnit.Square);
        targetArgs.origin = squareId;
        targetArgs.source = myArgs.Source;
        targetArgs.targetValidations = new List<TargetValidation>(){targetValidation};
        targetArgs.useLos = heroAttackSpell.UseLos;
        targetArgs.targetMinRange = heroAttackSpell.MinRange;
        targetArgs.targetMaxRange = heroAttackSpell.MaxRange;

        List<PathfindingTarget> targets = boardModule.GetTargets (targetArgs, true, true);
        foreach(PathfindingTarget target in targets) {
            BaseCharacter targetChar = target.Entity as BaseCharacter;
            // Keeps living BaseCharacters only, each added once even if the pathfinding result
            // lists it more than once.
            if (targetChar != null && !targetChar.IsDead() && !spellTargets.Contains(targetChar)) {
                spellTargets.Add(targetChar);
            }
        }
        return spellTargets;
    }    
}

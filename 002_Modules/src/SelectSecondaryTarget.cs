/*
 * Lets the player pick a second target within range of the effect source, then casts powerToUse on
 * it. PerformEffect stores the args so GetSpellTargets can find the source, highlights the
 * candidates' squares and shows hit chances. It then subscribes OnClick to the square selector and
 * waits each frame until a target is set. Afterwards it removes the highlights and hit chances,
 * unsubscribes, turns the source toward the target and clears its state. With no candidate it only
 * fires noTargetAnimationTrigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core.DataTypes;
using Core.Interface;
using Core.Enum;
using Modules.AttackSpell;
using Modules.Board;
using Modules.Character;

public class SelectSecondaryTarget : Modules.Effect.BaseEffect
{
    [SerializeField]
    private EEntitySide targetSide;

    [SerializeField]
    private PathfindingRange minRange;

    [SerializeField]
    private PathfindingRange maxRange;

    [SerializeField]
    private string noTargetAnimationTrigger;

    [SerializeField]
    private AttackSpell powerToUse;

    /// <summary>
    /// Set for the duration of PerformEffect and cleared at its end. GetSpellTargets reads the
    /// source from it, so it must be set before any call to that method.
    /// </summary>
    private Modules.Effect.BaseEffectArgs baseEffectArgs;

    /// <summary>
    /// Stays null while waiting for a choice; the wait loop ends as soon as OnClick or the
    /// single-candidate shortcut sets it.
    /// </summary>
    private IEntity secondaryTarget;

    [SerializeField]
    protected bool useLos = true;

    private List<GridZoneHighlight> attackableGridZoneHighlight = new List<GridZoneHighlight>();

    public override IEnumerator PerformEffect(Modules.Effect.BaseEffectArgs args = null)
    {
        baseEffectArgs = args;

        List<IEntity> availableTargets = GetSpellTargets();

        if (availableTargets.Count > 0)
        {
            ShowAvailableTargets();
            DisplaySpellHitChances(availableTargets);
            var gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
            gamePhasesModule.SquareRaySelector.OnClick += OnClick;
            gamePhasesModule.ActivateSquareSelector();

            // A single candidate is chosen without a click. The highlight and selector are still
            // set up, then torn down in the same frame, because the wait loop never runs.
            if (availableTargets.Count == 1)
            {
                secondaryTarget = availableTargets[0];
            }

            while (secondaryTarget == null)
            {
                yield return null;
            }

            HideAvailableTargets();
            RemoveSpellHitChances();

            gamePhasesModule.SquareRaySelector.OnClick -= OnClick;
            gamePhasesModule.DeactivateSquareSelector();

            baseEffectArgs.Source.SetLookAtTarget(secondaryTarget.Position);
            yield return powerToUse.UseAttackSpell(args.Source, new List<IEntity> { secondaryTarget });

            // Reset so the next run waits for a new choice instead of leaving the loop at once.
            secondaryTarget = null;
            baseEffectArgs = null;
        }
        else
        {
            args.Source.SetAnimatorTrigger(noTargetAnimationTrigger);
        }
    }

    private void DisplaySpellHitChances(List<IEntity> targets)
    {
        var currentPhase = GameEngine.Module<IGamePhasesModule>().CurrentPhase;
        // Hit chances are shown only in the hero phase; in any other phase, both this method and
        // RemoveSpellHitChances do nothing.
        if (currentPhase is Modules.GamePhases.HeroPhase)
        {
            ((Modules.GamePhases.HeroPhase)currentPhase).ShowSpellHitChances(powerToUse, targets);
        }
    }

    private void RemoveSpellHitChances()
    {
        var currentPhase = GameEngine.Module<IGamePhasesModule>().CurrentPhase;
        if (currentPhase is Modules.GamePhases.HeroPhase)
        {
            ((Modules.GamePhases.HeroPhase)currentPhase).RemoveTargetHitChances();
        }
    }

    private void HideAvailableTargets()
    {
        GridManager gridModule = GameEngine.Module<IGamePhasesModule>().GridManager;
        foreach (GridZoneHighlight highlight in attackableGridZoneHighlight)
        {
            gridModule.RemoveHighlightedZone(highlight);
        }

        attackableGridZoneHighlight.Clear();
    }

    /// <summary>
    /// Recomputes the candidate list and merges every square each target occupies, without
    /// duplicates, into one red highlight zone that HideAvailableTargets later removes.
    /// </summary>
    private void ShowAvailableTargets()
    {
        IBoardModule boardModule = GameEngine.Module<IBoardModule>();

        List<IEntity> targets = GetSpellTargets();
        List<SquareId> squares = new List<SquareId>();

        foreach (IEntity target in targets)
        {
            List<SquareId> ownedSquares =
                PathfindingUtil.GetEntityOwnedSquares(target, boardModule.GetSquareIdFromEntity(target));

            foreach (SquareId ownedSquare in ownedSquares)
            {
                if (!squares.Contains(ownedSquare))
                {
                    squares.Add(ownedSquare);
                }
            }
        }

        IGamePhasesModule module = GameEngine.Module<IGamePhasesModule>();
        GridZoneHighlight list = module.GridManager.HighlightZone(squares.ToArray(), module.Config.moveHighlight,
            Color.red);
        attackableGridZoneHighlight.Add(list);
    }

    private void OnClick(SquareId obj)
    {
        IBoardModule boardModule = GameEngine.Module<IBoardModule>();
        List<IEntity> targets = GetSpellTargets();

        foreach (IEntity target in targets)
        {
            List<SquareId> ownedSquares =
                PathfindingUtil.GetEntityOwnedSquares(target, boardModule.GetSquareIdFromEntity(target));

            foreach (SquareId ownedSquare in ownedSquares)
            {
                // The break leaves only the inner loop, so when several candidates own the clicked
                // square, the last one in the list wins. Clicks on other squares leave the target
                // unset.
                if (ownedSquare == obj)
                {
                    secondaryTarget = target;
                    break;
                }
            }
        }
    }

    private void OnTargetSelected(IEntity target)
    {
        List<IEntity> targets = GetSpellTargets();

        if (targets.Contains(target))
        {
            secondaryTarget = target;
        }
    }

    public List<IEntity> GetSpellTargets()
    {
        List<IEntity> targets = new List<IEntity>();
        IBoardModule boardModule = GameEngine.Module<IBoardModule>();

        SquareId sourceSquareId = boardModule.GetSquareIdFromEntity(baseEffectArgs.Source);

        TargetValidation targetValidation = new TargetValidation(targetSide);

        // A move range of 0 means targets are searched only from the source's current square,
        // between minRange and maxRange, with line of sight required when useLos is set.
        PathfindingTargetArgs pathfindingTarget = new PathfindingTargetArgs()
        {
            moveRange = new PathfindingRange(0, EDistanceUnit.Square),
            origin = sourceSquareId,
            targetValidations = new List<TargetValidation> { targetValidation },
            source = baseEffectArgs.Source,
            targetMinRange = minRange,
            targetMaxRange = maxRange,
            useLos = useLos
        };

        List<PathfindingTarget> list = boardModule.GetTargets(pathfindingTarget, true, true);

        foreach (PathfindingTarget target in list)
        {
            BaseCharacter character = target.Entity as BaseCharacter;
            // Only living BaseCharacters are kept, and each one only once, even if the search
            // reports it several times.
            if (character != null && !character.IsDead() && !targets.Contains(character))
            {
                targets.Add(character);
            }
        }

        return targets;
    }
}

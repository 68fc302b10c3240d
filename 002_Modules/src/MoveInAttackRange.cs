/*
 * Moves an entity until its first available target lies within minRange and maxRange of it.
 * ComputeMovePath collects every reachable position from which a matching entity can be targeted.
 * It returns an empty path when the entity already targets the chosen entity from where it stands,
 * and otherwise paths to the first listed position for that target. DoBehaviour walks that path
 * with the base MoveOnPath.
 */
using Core.Interface;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Core.DataTypes;
using Modules.Board;
using Modules.Behaviours;
using Modules.Actions;
using System.Linq;

public class MoveInAttackRange : PerformMove
{
    /// <summary>
    /// Passed to GetTargets as its last argument for every validation block.
    /// </summary>
    [SerializeField] bool excludeSelf = true;

    public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
    {
        yield return base.DoBehaviour(source, availableTargets, onInterrupt);

        // Only availableTargets[0] is pursued; with no targets, nothing moves.
        if (!source.IsDead() && availableTargets.Count > 0)
        {
            var path = ComputeMovePath(source, availableTargets[0], tValidations, minRange, maxRange);
            yield return MoveOnPath(source, path, onInterrupt);
        }
    }

    protected virtual List<SquareId> ComputeMovePath(IEntity source, IEntity target, List<TargetValidationBlock> validations, PathfindingRange minRange, PathfindingRange maxRange)
    {
        boardModule = GameEngine.Module<IBoardModule>();
        SquareId sourceSquareId = boardModule.GetSquareIdFromEntity(source);
        List<SquareId> path = new List<SquareId>();

        PathfindingTarget resultTargetedSquare = null;


        var potentialTargets = new List<PathfindingTarget>();

        foreach (var validation in validations)
        {
            var pta = new PathfindingTargetArgs
            {
                moveRange = source.Speed,
                origin = sourceSquareId,
                source = source,
                targetMinRange = minRange,
                targetMaxRange = maxRange,
                targetValidations = validation.EntityValidation,
                moveFilter = source.MoveFilter,
                targetFilter = source.RangeFilter
            };
            
            potentialTargets.AddRange(boardModule.GetTargets(pta, true, excludeSelf));
        }

        // Check if the entity is already on a a targeted tile.
        var found = potentialTargets.FirstOrDefault(p => p.Entity.Equals(target) && p.TargetedFrom == sourceSquareId);
        if (found != null)
        {
            // Already in Move Range do nothing.
            return new List<SquareId>(0);
        }

        // The first entry for the target wins, in the order the blocks and GetTargets listed them;
        // if no block lets it be targeted, path stays empty.
        foreach (var pt in potentialTargets)
        {
            if (pt.Entity.Equals(target))
            {
                resultTargetedSquare = pt;
                break;
            }
        }

        if (resultTargetedSquare != null)
        {
            // GetPath takes no speed here, unlike the GetLimitedPath calls in the other movement
            // behaviours.
            path = boardModule.GetPath(source, sourceSquareId, resultTargetedSquare.TargetedFrom, source.MoveFilter);
        }


        return path;
    }
}

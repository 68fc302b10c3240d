/*
 * Moves an entity toward the first entity its validation blocks find, as far as its speed allows,
 * through the base MoveOnPath. ComputeMovePath searches block by block and stops at the first
 * block that finds something. When nothing is found, the path is empty and the entity stays in
 * place.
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
using Modules.Entity;

public class MoveTowardsTarget : PerformMove
{
    public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
    {
        yield return base.DoBehaviour(source, availableTargets, onInterrupt);

        if (!source.IsDead())
        {
            var path = ComputeMovePath(source, tValidations);
            yield return MoveOnPath(source, path, onInterrupt);
        }
        yield return null;
    }

    /// <summary>
    /// Each search appends one TargetValidation(true) to the block and then removes the last entry,
    /// so the block must end unchanged for the next call.
    /// </summary>
    protected virtual List<SquareId> ComputeMovePath(IEntity source, List<TargetValidationBlock> validations)
    {
        boardModule = GameEngine.Module<IBoardModule>();
        SquareId sourceSquareId = boardModule.GetSquareIdFromEntity(source);
        List<SquareId> path = null;

        PathfindingTarget target = null;


        foreach (var validation in validations)
        {
            // Adds to the serialized block list for this search only; the entry is removed
            // again afterwards.
            validation.EntityValidation.Add(new TargetValidation(true));
            target = boardModule.SearchForEntity(source, sourceSquareId, validation.EntityValidation, false, source.MoveFilter, true);
            validation.EntityValidation.RemoveAt(validation.EntityValidation.Count - 1);
            if (target == null) continue;
            break;
        }

        if (target == null) return new List<SquareId>();

        // The path ends at the target's TargetedFrom square and is cut to source.Speed.
        path = boardModule.GetLimitedPath(source, sourceSquareId, target.TargetedFrom, source.Speed, source.MoveFilter);

        return path;
    }
}

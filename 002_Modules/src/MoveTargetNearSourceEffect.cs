/*
 * Pulls the effect's target toward its source: the target is the entity that moves, and the source
 * is the entity it must end up in range of. ComputeMovePath asks the board module for squares from
 * which the mover would reach the source within the configured min and max range, and builds a
 * board path to the first one found. MoveOnPath then walks that path one square at a time,
 * animating each step with MoveFromSquareToSquare before the board move is applied, and stops
 * early if the mover dies or can no longer move.
 */
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AttackSpell;
using Modules.Behaviours.Conditions;
using Modules.Board;
using Modules.Effect;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Move the target near to the source.
/// </summary>
/// <seealso cref="Modules.Effect.BaseEffect" />
public class MoveTargetNearSourceEffect : BaseEffect
{
    [SerializeField]
    private PathfindingRange minRangeToSource;

    [SerializeField]
    private PathfindingRange maxRangeToSource;

    public override IEnumerator PerformEffect(BaseEffectArgs args = null)
    {
        var filter = new PathfindingFilter();
        filter.useDiagonals = true;

        // Validation passed to the board's target search, keyed on the enemy side.
        var validations = new TargetValidation(EEntitySide.Enemy);

        // Here source is the mover (args.Target) and target is what it approaches (args.Source).
        var source = args.Target;
        var target = args.Source;

        List<TargetValidation> tValidations = new List<TargetValidation>();
        tValidations.Add(validations);

        var computedPath = this.ComputeMovePath(source, target, tValidations, this.minRangeToSource, this.maxRangeToSource);

        if (computedPath != null)
        {
            // The move is recorded before the death check, and an empty path still counts as a
            // move.
            args.Target.NotifyMoveDone();
            if (args.Target.IsDead())
            {
                yield break;
            }

            if (computedPath.Count > 0)
            {
                yield return MoveOnPath(args.Target, computedPath);
            }
        }
    }

    /// <summary>
    /// Gets the path to get within range of the target
    /// </summary>
    /// <param name="source">The moving entity.</param>
    /// <param name="target">The target.</param>
    /// <param name="validations">The validations.</param>
    /// <param name="minRange">The minimum range to the target.</param>
    /// <param name="maxRange">The maximum range to the target.</param>
    /// <returns>The path, empty if no possibility</returns>
    private List<SquareId> ComputeMovePath(IEntity source, IEntity target, List<TargetValidation> validations, PathfindingRange minRange, PathfindingRange maxRange)
    {
        var boardModule = GameEngine.Module<IBoardModule>();
        SquareId sourceSquareId = boardModule.GetSquareIdFromEntity(source);
        List<SquareId> finalPath = new List<SquareId>();

        PathfindingTarget bestTarget = null;

        List<PathfindingTarget> availableTargets = new List<PathfindingTarget>();

        foreach (var tVal in validations)
        {
            PathfindingTargetArgs args = new PathfindingTargetArgs()
            {
                moveRange = source.Speed,
                origin = sourceSquareId,
                source = source,
                targetMinRange = minRange,
                targetMaxRange = maxRange,
                targetValidations = validations,
                moveFilter = source.MoveFilter,
                targetFilter = source.RangeFilter,
            };

            availableTargets.AddRange(boardModule.GetTargets(args));
        }

        // If the source can already be reached from the mover's current square, an empty path is
        // returned and the mover stays put.
        var pointBlankShot = availableTargets.Where(p => p.Entity.Equals(target) && p.TargetedFrom == sourceSquareId).FirstOrDefault();

        if (pointBlankShot != null)
        {
            return new List<SquareId>() { }; 
        }

        // Otherwise the first search result for that entity is used as is, with no ranking of the
        // squares it could be reached from.
        foreach (var p in availableTargets)
        {
            if (p.Entity.Equals(target))
            {
                bestTarget = p;
                break;
            }
        }

        if (bestTarget != null)
        {
            // The path runs from the mover's square to the square the target is reached from; no
            // result leaves the empty list.
            finalPath = boardModule.GetPath(source, sourceSquareId, bestTarget.TargetedFrom, source.MoveFilter, null);
        }

        return finalPath;
    }

    private IEnumerator MoveOnPath(IEntity entity, List<SquareId> path)
    {
        IBoardModule boardModule = GameEngine.Module<IBoardModule>();

        // path[0] is treated as the square being left, so a path needs at least two entries for
        // any step to happen.
        if (path != null && path.Count >= 2)
        {
            for (int i = 0; i < path.Count - 1; i++)
            {
                Debug.Log("Moving from " + path[i] + " to " + path[i + 1]);
                // Each step is animated first and then applied on the board, so the board state
                // changes only after the visual arrives.
                yield return GameEngine.CoroutineRunner.Invoke(MoveFromSquareToSquare(entity, path[i], path[i + 1]));
                System.Func<IEnumerator> routine = boardModule.MoveEntityToSquare(path[i], path[i + 1], entity);
                if (routine != null)
                {
                    yield return routine();
                }

                // Checked after every step: a dead or halted mover stops on its current square and
                // switches to the Idle animation.
                if (entity.IsDead() || !entity.CanMove())
                {
                    entity.SetAnimatorTrigger("Idle");
                    break;
                }
            }
        }
    }

    private IEnumerator MoveFromSquareToSquare(IEntity entity, SquareId start, SquareId end)
    {
        IBoardModule boardModule = GameEngine.Module<IBoardModule>();
        // Fixed speed of 3 units per second: a 1-unit step takes about a third of a second.
        float speed = 3f;
        float dist = 0;
        float ratio = 0;

        Vector3 startPos = boardModule.GetPositionFromSquareId(start);
        Vector3 endPos = boardModule.GetPositionFromSquareId(end);
        float totalDist = Vector3.Distance(startPos, endPos);

        var cameraModule = GameEngine.Module<ICameraModule>();
        cameraModule.HookMovementSphere(() => entity.Position);

        // Offsets both ends so an entity of size n stays centered over its n-by-n footprint.
        float posOffset = (entity.Size - 1) / 2f * boardModule.SquareLength;
        startPos.x += posOffset;
        startPos.z += posOffset;
        endPos.x += posOffset;
        endPos.z += posOffset;

        Vector3 dir = endPos - startPos;

        entity.Transform.rotation = Quaternion.LookRotation(dir);

        while (ratio <= 1)
        {
            dist += speed * Time.deltaTime;
            ratio = dist / totalDist;

            entity.Position = Vector3.Lerp(startPos, endPos, ratio);

            yield return null;
        }

        entity.Position = endPos;

        cameraModule.ReleaseMovementSphere();
    }
}

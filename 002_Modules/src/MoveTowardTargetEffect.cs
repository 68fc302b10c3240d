/*
 * Slides the source in a straight line toward the target until it stands next to it. PerformEffect
 * first finds a direction from LungingStrike's direction list whose scan, or a one-square scan off
 * any square on it, reaches the target; it then steps along that direction, adding squares to a
 * path until the target is adjacent, and hands the path to MoveOnPath. MoveOnPath and
 * MoveFromSquareToSquare animate and apply each step, with speed scaled by speedMultiplier.
 */
using Core.DataTypes;
using Core.Interface;
using Modules.AttackSpell;
using Modules.Behaviours.Conditions;
using Modules.Board;
using Modules.Effect;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Move the source toward the target.
/// </summary>
/// <seealso cref="Modules.Effect.BaseEffect" />
public class MoveTowardTargetEffect : BaseEffect
{
    [SerializeField]
    private PathfindingRange maxRange;

    /// <summary>
    /// Scales the base step speed of 3 units per second: 2 gives 6.
    /// </summary>
    [SerializeField]
    private float speedMultiplier = 1;

    public override IEnumerator PerformEffect(BaseEffectArgs args = null)
    {
        // NotifyMoveDone runs before the death check, so it is called even for a dead source.
        args.Source.NotifyMoveDone();

        if (args.Source.IsDead())
        {
            yield break;
        }

        // Find the direction toward the target.
        // To do that, find a adjacent tile and check if you find target in adjacent tiles of that adjacent tiles.
        var boardModule = GameEngine.Module<IBoardModule>();

        SquareId squareIdStart = boardModule.GetSquareIdFromEntity(args.Source);
        SquareId squareIdTarget = args.SquareTarget;

        bool directionFound = false;
        var directions = LungingStrike.DirectionList;
        Vector2 direction = Vector2.zero;
        foreach (var dir in directions)
        {
            if (directionFound)
            {
                break;
            }

            List<SquareId> squares = new List<SquareId>();

            // The scan follows dir up to maxRange; squares, passed to it, is then searched one
            // square to each side below.
            List<IEntity> targetsInDirection = LungingStrike.GetTargetInDirection(squareIdStart, new Vector2(dir.x, dir.y), this.maxRange, squares);
            if (targetsInDirection.Contains(args.Target))
            {
                direction = new Vector2(dir.x, dir.y);
                directionFound = true;
                break;
            }

            if (directionFound) // The early return from the first "for" loop
            {
                break;
            }

            // Compute adjancent tiles of adjacent tiles
            foreach (SquareId squareCandidate in squares)
            {
                foreach (var adjacentDir in directions)
                {
                    // A hit one square off the scanned line still selects the outer dir, not
                    // adjacentDir; the inner break leaves only this loop, and the check at the top
                    // of the outer loop stops the search.
                    targetsInDirection = LungingStrike.GetTargetInDirection(squareCandidate, new Vector2(adjacentDir.x, adjacentDir.y), new PathfindingRange(1, EDistanceUnit.Square), new List<SquareId>());
                    if (targetsInDirection.Contains(args.Target))
                    {
                        direction = new Vector2(dir.x, dir.y);
                        directionFound = true;
                        break;
                    }
                }
            }
        }

        if (!directionFound)
        {
            // No direction found means no movement at all.
            yield break;
        }

        // The path begins with the start square because MoveOnPath reads path[0] as the square
        // being left; if the target is already adjacent, the path keeps only that square and
        // nothing moves.
        var path = new List<SquareId>() { squareIdStart };
        var currentSquareId = squareIdStart;
        bool targetFound = false;

        // Steps square by square until the target is adjacent to the current square, and that
        // square is not added to the path. If no direction was found, the effect ends before this
        // loop.
        while (!targetFound)
        {
            foreach (var jumpDirection in directions)
            {
                List<IEntity> targetsInDirection = LungingStrike.GetTargetInDirection(currentSquareId, new Vector2(jumpDirection.x, jumpDirection.y), new PathfindingRange(1, EDistanceUnit.Square), new List<SquareId>());
                if (targetsInDirection.Contains(args.Target))
                {
                    targetFound = true;
                    break;
                }
            }

            // Worked case: from (0,0) with direction (1,0) and the target at (3,0), (1,0) and
            // (2,0) are added, then the one-square scans from (2,0) see the target and the loop
            // ends, giving two steps.
            currentSquareId = new SquareId(currentSquareId.x + (int)direction.x, currentSquareId.y + (int)direction.y);

            if (targetFound)
            {
                break;
            }

            path.Add(currentSquareId);

        }

        yield return MoveOnPath(args.Source, path);
    }

    private IEnumerator MoveOnPath(IEntity entity, List<SquareId> path)
    {
        IBoardModule boardModule = GameEngine.Module<IBoardModule>();

        if (path != null && path.Count >= 2)
        {
            for (int i = 0; i < path.Count - 1; i++)
            {
                Debug.Log("Moving from " + path[i] + " to " + path[i + 1]);
                yield return GameEngine.CoroutineRunner.Invoke(MoveFromSquareToSquare(entity, path[i], path[i + 1]));
                System.Func<IEnumerator> routine = boardModule.MoveEntityToSquare(path[i], path[i + 1], entity);
                if (routine != null)
                {
                    yield return routine();
                }

                // A dead or halted source stops on its current square and switches to the Idle
                // animation.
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
        float speed = 3f * speedMultiplier;
        float dist = 0;
        float ratio = 0;

        Vector3 startPos = boardModule.GetPositionFromSquareId(start);
        Vector3 endPos = boardModule.GetPositionFromSquareId(end);
        float totalDist = Vector3.Distance(startPos, endPos);
        Vector3 dir = endPos - startPos;

        // The entity faces its travel direction each step; no footprint offset or camera hook is
        // applied in this version of the slide.
        entity.Transform.rotation = Quaternion.LookRotation(dir);

        while (ratio <= 1)
        {
            dist += speed * Time.deltaTime;
            ratio = dist / totalDist;

            entity.Position = Vector3.Lerp(startPos, endPos, ratio);

            yield return null;
        }

        // The final snap covers the clamped overshoot of the last frame.
        entity.Position = endPos;
    }
}

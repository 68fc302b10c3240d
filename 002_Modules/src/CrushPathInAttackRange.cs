/*
 * Plans a move toward a target until it is in attack range, then plays it step by step and hits
 * entities on each square the mover reaches. ComputeMovePath picks a destination from board target
 * queries and gets a path to it. It then trims trailing squares held by heroes or villains and
 * records that trim in willInterrupt. MoveOnPath walks the path and calls onInterrupt if the mover
 * dies, cannot move or stopped short. ComputeMovePath assigns boardModule, so it must run before
 * the other methods.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Behaviours;
using Modules.Board;
using UnityEngine;

public class CrushPathInAttackRange : MoveInAttackRange
{
    /// <summary>
    /// After every step, entities on the squares the mover now covers that match any of an entry's
    /// blocks are passed to that entry's spell.
    /// </summary>
    [SerializeField] private List<AttackSpellTarget> attackSpellTargets;

    [System.Serializable]
    private class AttackSpellTarget
    {
        public Modules.AttackSpell.BaseAttackSpell attackSpell;
        public List<TargetValidationBlock> tValidations = TargetValidationBlock.GetDefaultTargetValidationBlocks();
    }

    /// <summary>
    /// Set by ValidateEndSquare when it drops squares, then read and cleared by MoveOnPath, so both
    /// must run on the same instance in that order.
    /// </summary>
    private bool willInterrupt;

    /// <summary>
    /// Returns an empty list when the target can already be hit from the source's square, and also
    /// when no query finds the target. Otherwise it returns the path to the square from which the
    /// first matching result targets it.
    /// </summary>
    protected override List<SquareId> ComputeMovePath(IEntity source, IEntity target, List<TargetValidationBlock> validations, PathfindingRange minRange, PathfindingRange maxRange)
    {
        boardModule = GameEngine.Module<IBoardModule>();
        // Cleared so a trim from an earlier computation cannot interrupt this move.
        willInterrupt = false;

        SquareId sourceSquareId = boardModule.GetSquareIdFromEntity(source);

        List<SquareId> path = new List<SquareId>();
        PathfindingTarget pTarget = null;
        List<PathfindingTarget> targets = new List<PathfindingTarget>();

        // Runs one query per block and concatenates the results, so the target may appear more
        // than once; only the first hit is used below.
        foreach (TargetValidationBlock validationBlock in validations)
        {
            PathfindingTargetArgs targetArgs = new PathfindingTargetArgs()
            {
                moveRange = source.Speed,
                origin = sourceSquareId,
                source = source,
                targetMinRange = minRange,
                targetMaxRange = maxRange,
                targetValidations = validationBlock.EntityValidation,
                moveFilter = source.MoveFilter,
                targetFilter = source.RangeFilter
            };

            targets.AddRange(boardModule.GetTargets(targetArgs, true, true));
        }

        PathfindingTarget sourceSquareTarget = targets.FirstOrDefault(p =>
            p.Entity.Equals(target) && p.TargetedFrom == sourceSquareId);

        if (sourceSquareTarget != null)
        {
            return new List<SquareId>(0);
        }

        foreach (PathfindingTarget potentialTarget in targets)
        {
            if (potentialTarget.Entity.Equals(target))
            {
                pTarget = potentialTarget;
                break;
            }
        }

        if (pTarget != null)
        {
            path = boardModule.GetPath(source, sourceSquareId, pTarget.TargetedFrom, source.MoveFilter);
            path = ValidateEndSquare(source, path);
        }

        return path;
    }

    /// <summary>
    /// Walks back from the end and drops each square where the mover's footprint would overlap a
    /// hero or villain, stopping at the first free square. Example: [A, B, C] with a hero on C
    /// becomes [A, B]; if every square is blocked, the result is empty. The list is changed in
    /// place.
    /// </summary>
    private List<SquareId> ValidateEndSquare(IEntity entity, List<SquareId> path)
    {
        List<TargetValidationBlock> validations = new List<TargetValidationBlock>()
        {
            new TargetValidationBlock(new List<TargetValidation>()
            {
                new TargetValidation(EEntityType.Hero)
            }),
            new TargetValidationBlock(new List<TargetValidation>()
            {
                new TargetValidation(EEntityType.Villain)
            })
        };
        
        for (int i = path.Count - 1; i >= 0; i--)
        {
            SquareId squareId = path[i];
            List<SquareId> squareIds = PathfindingUtil.GetEntityOwnedSquares(entity, squareId);
            List<IEntity> targetsOnEnd = new List<IEntity>();

            foreach (TargetValidationBlock validation in validations)
            {
                foreach (SquareId sId in squareIds)
                {
                    targetsOnEnd.AddRange(boardModule.GetEntityOnSquare(sId, validation.EntityValidation));
                }
            }

            // Entities whose Id equals the mover's Id are ignored.
            if (targetsOnEnd.Any(e => e.Id != entity.Id))
            {
                willInterrupt = true;
                path.RemoveAt(i);
                continue;
            }

            return path;
        }

        return path;
    }

    /// <summary>
    /// A path of n squares gives n - 1 steps between consecutive entries, so a one-square path
    /// moves nothing. Before the first step the mover is told its move is done, and the move is
    /// cancelled if it is dead or CanMove(true) fails.
    /// </summary>
    protected override IEnumerator MoveOnPath(IEntity entity, List<SquareId> path, System.Action onInterrupt)
    {
        if (path.Count > 0)
        {
            entity.SetAnimatorTrigger("Run");

            bool canMove = entity.CanMove(true);
            entity.NotifyMoveDone();

            if (entity.IsDead() || !canMove)
            {
                entity.SetAnimatorTrigger("Idle");
                yield return new WaitForSeconds(.05f);

                onInterrupt.Invoke();

                yield break;
            }
        }

        for (int i = 0; i < path.Count - 1; i++)
        {
            yield return StartCoroutine(MoveFromSquareToSquare(entity, path[i], path[i + 1]));

            // Board placement is updated only for a living entity; a null routine means there is
            // nothing to wait for.
            if (!entity.IsDead())
            {
                System.Func<IEnumerator> routine = boardModule.MoveEntityToSquare(path[i], path[i + 1], entity);
                if (routine != null)
                {
                    yield return routine.Invoke();
                }
            }

            // Checked after every step, so death or loss of movement stops the walk at the square
            // just reached.
            if (entity.IsDead() || !entity.CanMove(true))
            {
                entity.SetAnimatorTrigger("Idle");
                yield return new WaitForSeconds(.05f);

                onInterrupt.Invoke();

                yield break;
            }
        }

        // The path end was trimmed, so the move is reported as interrupted; the flag is cleared
        // first so it does not carry into the next move.
        if (willInterrupt)
        {
            willInterrupt = false;

            entity.SetAnimatorTrigger("Idle");
            yield return new WaitForSeconds(.05f);

            onInterrupt.Invoke();

            yield break;
        }

        entity.SetAnimatorTrigger("Idle");

        yield return new WaitForSeconds(.05f);
    }

    /// <summary>
    /// Moves at speed units per second, with both points shifted by half the footprint beyond one
    /// square. With Size 2 and SquareLength 1, they shift 0.5 on x and z. The camera follows the
    /// live position until it is released at the end.
    /// </summary>
    protected override IEnumerator MoveFromSquareToSquare(IEntity entity, SquareId start, SquareId end)
    {
        float dist = 0;
        float ratio = 0;
        Vector3 startPos = boardModule.GetPositionFromSquareId(start);
        Vector3 endPos = boardModule.GetPositionFromSquareId(end);
        float totalDist = Vector3.Distance(startPos, endPos);
        GameEngine.Module<ICameraModule>().HookMovementSphere(() => entity.Position);

        float posOffset = ((entity.Size - 1) / 2.0f) * boardModule.SquareLength;
        startPos.x += posOffset;
        startPos.z += posOffset;

        endPos.x += posOffset;
        endPos.z += posOffset;

        Vector3 dir = endPos - startPos;
        entity.Transform.rotation = Quaternion.LookRotation(dir);

        // Vector3.Lerp clamps t, so the frame where ratio passes 1 lands on endPos. Example:
        // totalDist 2, speed 4 and 1/60 s frames add about 0.067 per frame, ending after about 31
        // frames.
        while (ratio <= 1)
        {
            dist += speed * Time.deltaTime;
            ratio = dist / totalDist;

            entity.Position = Vector3.Lerp(startPos, endPos, ratio);

            yield return null;
        }

        if (entity != null && !entity.IsDead())
        {
            List<SquareId> squareIds = PathfindingUtil.GetEntityOwnedSquares(entity, end);

            // Each spell gets its own target list; entries are not de-duplicated across blocks or
            // squares.
            foreach (AttackSpellTarget attackSpellTarget in attackSpellTargets)
            {
                List<IEntity> targetToAttack = new List<IEntity>();
                foreach (TargetValidationBlock block in attackSpellTarget.tValidations)
                {
                    foreach (SquareId squareId in squareIds)
                    {
                        targetToAttack.AddRange(boardModule.GetEntityOnSquare(squareId, block.EntityValidation));
                    }
                }

                for (var index = targetToAttack.Count - 1; index >= 0; index--)
                {
                    if (targetToAttack[index].IsDead())
                    {
                        targetToAttack.RemoveAt(index);
                    }

                }

                if (targetToAttack.Count > 0)
                {
                    // Started without waiting, so the spell runs alongside the rest of the move.
                    StartCoroutine(attackSpellTarget.attackSpell.UseAttackSpell(entity, targetToAttack));
                }
            }
        }

        entity.Position = endPos;
        GameEngine.Module<ICameraModule>().ReleaseMovementSphere();
    }
}

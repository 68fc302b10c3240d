/*
 * Moves an entity toward the first entity its validation blocks find and trims end squares that
 * are occupied. After each step it casts the configured attack spells on whatever stands under its
 * footprint. When it cannot move at all, it casts a fallback spell on an adjacent enemy.
 * DoBehaviour builds the path with the overridden ComputeMovePath, whose ValidateEndSquare calls
 * set willInterrupt. MoveOnPath then walks the path pair by pair through MoveFromSquareToSquare
 * and calls onInterrupt after the walk if squares were trimmed. Both DoBehaviour and
 * ComputeMovePath fetch boardModule before anything reads the board.
 */
using System;
using UnityEngine;
using Core.Interface;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using System.Collections;
using System.Collections.Generic;
using Modules.AttackSpell;
using Modules.Board;
using Modules.Behaviours;
using Modules.Entity;

public class CrushPathTowardsTarget : MoveTowardsTarget
{
    /// <summary>
    /// Each entry pairs a spell with the validation blocks that pick its victims;
    /// MoveFromSquareToSquare checks every entry separately at each arrival square.
    /// </summary>
    [SerializeField] List<AttackSpellTarget>        attackSpellTargets;
    /// <summary>
    /// Cast from DoBehaviour when the computed path is empty or holds only the entity's own square.
    /// </summary>
    [SerializeField] AttackSpellId                  attackSpellOnBlocked;
    /// <summary>
    /// Set while trimming occupied end squares and read after the walk to call onInterrupt; it is
    /// cleared each time a new path is computed.
    /// </summary>
    bool                                            willInterrupt = false;

    [Serializable]
    class AttackSpellTarget
    {
        public BaseAttackSpell                      attackSpell;
        public bool                                 occupySquare;
        /// <summary>
        /// Within one entry the blocks are applied one after another and their matches are joined
        /// into a single victim list.
        /// </summary>
        public List<TargetValidationBlock>          tValidations = TargetValidationBlock.GetDefaultTargetValidationBlocks();
    }

    /// <summary>
    /// Does not call the base DoBehaviour, so it fetches boardModule and sets up the camera itself
    /// before the board is read.
    /// </summary>
    public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
    {
        boardModule = GameEngine.Module<IBoardModule>();

        // Ask Camera To Follow
        AskCameraToFollow(source);

        if (!source.IsDead())
        {
            // Uses this class's ComputeMovePath, which also resets willInterrupt and may set it
            // for MoveOnPath.
            var path = ComputeMovePath(source, tValidations);

            var sourceSquareId = boardModule.GetSquareIdFromEntity(source);
            // A one-square path equal to the current square means the entity would not move, so it
            // counts as blocked just like an empty path.
            if (path.Count <= 0 || (path.Count == 1 && path[0] == sourceSquareId))
            {
                // Hero blocks come before monster blocks in tvbs, so an adjacent enemy hero
                // becomes targets[0] ahead of any monster.
                var heroValids = new List<TargetValidationBlock> { new TargetValidationBlock(new List<TargetValidation> { new TargetValidation(EEntityType.Hero), new TargetValidation(EEntitySide.Enemy)})};
                var monsterValids = new List<TargetValidationBlock> { new TargetValidationBlock(new List<TargetValidation> { new TargetValidation(EEntityType.Monster), new TargetValidation(EEntitySide.Enemy)})};
                var tvbs = heroValids.Concat(monsterValids).ToList();
                List<PathfindingTarget> targets = new List<PathfindingTarget>();

                foreach (var tvb in tvbs)
                {
                    PathfindingTargetArgs pta = new PathfindingTargetArgs();
                    // A move range of 0 with a target range of exactly 1 asks only for enemies
                    // touching the entity where it stands.
                    pta.moveRange = new PathfindingRange(0, EDistanceUnit.Square);
                    pta.origin = boardModule.GetSquareIdFromEntity(source);
                    pta.source = source;
                    pta.targetMaxRange = new PathfindingRange(1, EDistanceUnit.Square);
                    pta.targetMinRange = new PathfindingRange(1, EDistanceUnit.Square);
                    pta.targetValidations = tvb.EntityValidation;

                    targets.AddRange(boardModule.GetTargetsInRange(pta, true, true));
                }

                // With no adjacent enemy, availableTargets stays as passed in, and the fallback
                // spell is cast on those.
                if (targets.Count > 0)
                {
                    // look at
                    source.SetLookAtTarget( targets[0].Entity.Position );
                    availableTargets.Clear();
                    availableTargets.Add(targets[0].Entity);
                }

                // The request is yielded before attackSpell is read, so the coroutine waits on it
                // before starting the spell.
                IAttackSpellRequest playSpellRequest = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest(attackSpellOnBlocked);
                yield return playSpellRequest;
                yield return playSpellRequest.attackSpell.UseAttackSpell(source, availableTargets);
            }
            else
            {
                // This class's MoveOnPath runs here, so trimmed end squares lead to onInterrupt
                // after the walk.
                yield return MoveOnPath(source, path, onInterrupt);
            }
        }

        yield return null;
    }

    protected override List<SquareId> ComputeMovePath(IEntity source, List<TargetValidationBlock> validations)
    {
        boardModule = GameEngine.Module<IBoardModule>();
        // Reset here so a flag left from an earlier computation does not interrupt this move.
        willInterrupt = false;
        SquareId sourceSquareId = boardModule.GetSquareIdFromEntity(source);
        List<SquareId> path = null;

        PathfindingTarget target = null;


        // Blocks are tried in order, and the first one that finds an entity decides the target;
        // unlike the base version, no extra validation entry is appended.
        foreach (var validation in validations)
        {
            target = boardModule.SearchForEntity(source, sourceSquareId, validation.EntityValidation, false, source.MoveFilter, true);
            if (target == null) continue;
            break;
        }

        if (target == null) return new List<SquareId>();

        // The path runs toward the square the target is reached from, limited by source.Speed.
        path = boardModule.GetLimitedPath(source, sourceSquareId, target.TargetedFrom, source.Speed, source.MoveFilter);

        path = ValidateEndSquare(source, path);
        path = ValidateEndSquare(source, path);

        return path;
    }

    /// <summary>
    /// Walks back from the path's end and drops each square where the entity's footprint would
    /// overlap a hero or villain other than itself, stopping at the first free square. Example:
    /// path [A, B, C] with a hero on C and B free gives [A, B] and sets willInterrupt. The list is
    /// changed in place and also returned; if every square is occupied, the result is empty.
    /// </summary>
    List<SquareId> ValidateEndSquare(IEntity entity, List<SquareId> path)
    {
        var heroValidation = new TargetValidationBlock(new List<TargetValidation>{new TargetValidation(EEntityType.Hero)});
        var villainValidation = new TargetValidationBlock(new List<TargetValidation>{new TargetValidation(EEntityType.Villain)});

        var tvbs = new List<TargetValidationBlock>{ heroValidation, villainValidation };

        for (int i = path.Count - 1; i >= 0; --i)
        {
            var ownedSquareId = path[i];
            
            // A multi-square entity is checked on every square it would cover when standing at
            // ownedSquareId.
            var ownedSquares = PathfindingUtil.GetEntityOwnedSquares(entity, ownedSquareId);
            var entityOnSquare = new List<IEntity>();

            // Find enemies
            foreach (var tvb in tvbs)
            {
                foreach (var squareId in ownedSquares)
                {
                    entityOnSquare.AddRange(boardModule.GetEntityOnSquare(squareId, tvb.EntityValidation));
                }
            }
            
            // Comparing Id keeps the entity's own presence from counting as a block.
            if (entityOnSquare.Any(e=>e.Id != entity.Id))
            {
                willInterrupt = true;
                path.RemoveAt(i);
            }
            else
            {
                return path;
            }
        }

        return path;
    }

    /// <summary>
    /// The same walk as the base version, plus a final willInterrupt check. path[0] is the starting
    /// square, since each step moves from path[i] to path[i + 1].
    /// </summary>
    protected override IEnumerator MoveOnPath(IEntity entity, List<SquareId> path, Action onInterrupt)
    {
        if (path.Count > 0)
        {
            entity.SetAnimatorTrigger("Run");

            // CanMove and NotifyMoveDone run once, before the first step, and only when there is a
            // path.
            var canMove = entity.CanMove(true);
            entity.NotifyMoveDone();
            
            if (entity.IsDead() || !canMove)
            {
                entity.SetAnimatorTrigger("Idle");
                yield return new WaitForSeconds(0.05f);
                onInterrupt();
                yield break;
            }
        }
        
        for (int i = 0; i < path.Count - 1; ++i)
        {
            yield return StartCoroutine(MoveFromSquareToSquare(entity, path[i], path[i + 1]));
            
            if (!entity.IsDead())
            {
                // The board is updated only after the visual move and only while alive; a returned
                // routine is waited on before the next step.
                var routine = boardModule.MoveEntityToSquare(path[i], path[i + 1], entity);
                if (routine != null)
                {
                    yield return routine();
                }
            }

            // Checked after every step, so death or lost movement partway stops the walk on the
            // square reached and calls onInterrupt.
            if (entity.IsDead() || !entity.CanMove(true))
            {
                entity.SetAnimatorTrigger("Idle");
                yield return new WaitForSeconds(0.05f);
                onInterrupt();
                yield break;
            }
        }

        // Reached only after a full walk; the flag is cleared before onInterrupt so the next move
        // starts clean.
        if (willInterrupt)
        {
            willInterrupt = false;
            entity.SetAnimatorTrigger("Idle");
            yield return new WaitForSeconds(0.05f);
            onInterrupt();
            yield break;
        }

        entity.SetAnimatorTrigger("Idle");
        yield return new WaitForSeconds(0.05f);
    }

    /// <summary>
    /// Animates one step with the camera hooked to the entity, then casts the configured attack
    /// spells at the arrival square.
    /// </summary>
    protected override IEnumerator MoveFromSquareToSquare(IEntity entity, SquareId start, SquareId end)
    {
        var dist = 0f;
        var ratio = 0f;

        var startPos = boardModule.GetPositionFromSquareId(start);
        var endPos = boardModule.GetPositionFromSquareId(end);
        var totalDist = Vector3.Distance(startPos, endPos);

        GameEngine.Module<ICameraModule>().HookMovementSphere(()=>
        {
            return entity.Position;
        });

        // Shifts both ends to the centre of a multi-square footprint: Size 3 gives (3 - 1) / 2 = 1
        // square length on x and z, and Size 1 gives 0.
        var posOffset = ((entity.Size - 1) / 2.0f) * boardModule.SquareLength;
        startPos.x += posOffset;
        startPos.z += posOffset;

        endPos.x += posOffset;
        endPos.z += posOffset;

        Vector3 dir = endPos - startPos;
        entity.Transform.rotation = Quaternion.LookRotation(dir);
        // With totalDist 2 and speed 3, the step lasts about 0.67 s. Vector3.Lerp clamps a ratio
        // above 1, so the last frame lands on endPos. If start and end coincide, dist / 0 is
        // infinity and the loop ends after one frame.
        while (ratio <= 1.0f)
        {
            dist += speed * Time.deltaTime;
            ratio = dist / totalDist;
            entity.Position = Vector3.Lerp(startPos, endPos, ratio);
            yield return null;
        }

        // Apply spells Here
        if (entity != null && !entity.IsDead())
        {
            var entityOwnedSquares = PathfindingUtil.GetEntityOwnedSquares(entity, end);

            // Find enemies
            foreach (var attackTarget in attackSpellTargets)
            {
                var entityOnSquare = new List<IEntity>();
                foreach (var tvb in attackTarget.tValidations)
                {
                    foreach (var squareId in entityOwnedSquares)
                    {
                        entityOnSquare.AddRange(boardModule.GetEntityOnSquare(squareId, tvb.EntityValidation));
                    }
                }

                // Iterating backwards keeps RemoveAt from skipping entries, and a spell then fires
                // only when a living match remains.
                for (int i = entityOnSquare.Count-1; i >= 0;--i)
                {
                    if (entityOnSquare[i].IsDead())
                    {
                        entityOnSquare.RemoveAt(i);
                    }
                }

                if (entityOnSquare.Count > 0)
                {
                    // Started without being awaited, so the spell runs alongside the rest of the
                    // walk.
                    StartCoroutine(attackTarget.attackSpell.UseAttackSpell(entity, entityOnSquare, null));
                }
            }
        }

        // Snaps to the exact end point before the camera hook is released.
        entity.Position = endPos;
        GameEngine.Module<ICameraModule>().ReleaseMovementSphere();
    }
}

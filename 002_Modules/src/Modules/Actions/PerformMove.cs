/*
 * Abstract base for movement behaviours: DoBehaviour only fetches the board module and points the
 * camera at the mover, and subclasses call it first before computing a path. MoveOnPath walks a
 * path of squares pair by pair, animating each step through MoveFromSquareToSquare and then
 * updating the board. It calls onInterrupt when the mover dies or can no longer move. MoveOnPath
 * and MoveFromSquareToSquare read boardModule, so it must be set before they run.
 */
using Core.Interface;
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Modules.Behaviours;
using Modules.Board;
using Modules.Sound;
using Modules.Entity;
using Modules.Camera;

namespace Modules.Actions
{
    public abstract class PerformMove : BaseBehaviour
    {
        /// <summary>
        /// Subclasses read the range fields: MoveInAttackRange passes minRange and maxRange, and
        /// MoveAwayFromTarget uses overrideSpeed when it is non-zero.
        /// </summary>
        [SerializeField]
        protected PathfindingRange                      minRange;
        [SerializeField]
        protected PathfindingRange                      maxRange;
        [SerializeField]
        protected PathfindingRange                      overrideSpeed;

        List<IEntity>                                   target;
        protected IBoardModule                          boardModule;
        [SerializeField]
        protected List<TargetValidationBlock>           tValidations = TargetValidationBlock.GetDefaultTargetValidationBlocks();
        /// <summary>
        /// Animation speed in world units per second, separate from the pathfinding speed that
        /// limits path length.
        /// </summary>
        [SerializeField]
        protected float speed = 3;

        public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
        {
            boardModule = GameEngine.Module<IBoardModule>();

            AskCameraToFollow(source);

            yield break;
        }

        protected void AskCameraToFollow(IEntity source)
        {
            if (source == null) return;
             
            // The position delegate falls back to Vector3.zero once the source has no Transform,
            // so the camera still gets a value.
            var cCtx = new CameraFollowContext(false, source.Position, 10, delegate
            {
                if (source != null && source.Transform != null) return source.Position;
                return Vector3.zero;
            });

            GameEngine.Module<ICameraModule>().SetPositionContext(cCtx);
        }

        /// <summary>
        /// Expects path[0] to be the mover's current square. An empty path skips the movement
        /// checks and only sets Idle; a one-square path runs the checks but takes no step.
        /// </summary>
        protected virtual IEnumerator MoveOnPath(IEntity entity, List<SquareId> path, Action onInterrupt)
        {
            if (path.Count > 0)
            {
                entity.SetAnimatorTrigger("Run");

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
                    // The board is updated after the animation and only while alive; a returned
                    // routine is waited on before the next step.
                    var routine = boardModule.MoveEntityToSquare(path[i], path[i + 1], entity);
                    if (routine != null)
                    {
                        yield return routine();
                    }
                }

                // Checked after each step, so the mover stops on the square it reached.
                if (entity.IsDead() || !entity.CanMove(true))
                {
                    entity.SetAnimatorTrigger("Idle");
                    yield return new WaitForSeconds(0.05f);

                    onInterrupt();
                    yield break;
                }
            }

            entity.SetAnimatorTrigger("Idle");
            yield return new WaitForSeconds(0.05f);
        }

        /// <summary>
        /// Hooks the camera to the mover for the step and releases it at the end. Shifting both
        /// points by (Size - 1) / 2 squares centres a larger footprint: Size 2 moves them half a
        /// square on x and z. The loop runs until ratio exceeds 1, and Vector3.Lerp clamps, so the
        /// last frame lands on endPos.
        /// </summary>
        protected virtual IEnumerator MoveFromSquareToSquare(IEntity entity, SquareId start, SquareId end)
        {
            var dist = 0f;
            var ratio = 0f;

            var startPos = boardModule.GetPositionFromSquareId(start);
            var endPos = boardModule.GetPositionFromSquareId(end);
            var totalDist = Vector3.Distance(startPos, endPos);

            GameEngine.Module<ICameraModule>().HookMovementSphere(() =>
            {
                return entity.Position;
            });

            var posOffset = ((entity.Size - 1) / 2.0f) * boardModule.SquareLength;
            startPos.x += posOffset;
            startPos.z += posOffset;

            endPos.x += posOffset;
            endPos.z += posOffset;

            Vector3 dir = endPos - startPos;
            entity.Transform.rotation = Quaternion.LookRotation(dir);

            while (ratio <= 1.0f)
            {
                dist += speed * Time.deltaTime;
                ratio = dist / totalDist;
                entity.Position = Vector3.Lerp(startPos, endPos, ratio);
                yield return null;
            }

            // Snaps to the exact end point before releasing the camera hook.
            entity.Position = endPos;

            GameEngine.Module<ICameraModule>().ReleaseMovementSphere();
        }
    }
}

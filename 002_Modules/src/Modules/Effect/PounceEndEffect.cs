/*
 * Ends a pounce by sliding the source onto a square near the target and registering the move on
 * the board. PerformEffect checks the source can still move, asks FindBestSquare for the landing
 * square, animates the slide with MoveFromSquareToSquare, then calls the board move with the
 * square recorded at the start, and counts the pounce for achievements. When the source cannot
 * move or no square is found, only the pounce-out trigger plays. The board module is fetched on
 * each run and shared with the helpers through a field.
 */
namespace Modules.Effect
{
    using Behaviours;
    using Board;
    using Camera;
    using Core.DataTypes;
    using Core.Interface;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class PounceEndEffect : BaseEffect
    {
        [SerializeField] private float speed = 7f; // Units per second

        [SerializeField] private string pounceOutTrigger = string.Empty;
        /// <summary>
        /// Fraction of the slide compared with the movement ratio when deciding to fire the
        /// pounce-out trigger.
        /// </summary>
        [SerializeField] private float pounceOutMovementRatio = .8f;
        [SerializeField] private List<TargetValidationBlock> tValidations;
        [SerializeField] private PathfindingRange range;

        /// <summary>
        /// Reset at the start of each slide so the trigger fires at most once per slide.
        /// </summary>
        private bool animationTriggered = false;
        private IBoardModule boardModule;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            boardModule = GameEngine.Module<IBoardModule>();


            IEntity source = args.Source;
            IEntity target = args.Target;

            SquareId originSquareId = boardModule.GetSquareIdFromEntity(source);

            if (source != null && !source.IsDead())
            {
                // Movement ability is sampled before NotifyMoveDone records the move, so that call
                // cannot change the answer used here.
                bool canMove = source.CanMove();
                source.NotifyMoveDone();

                if (!canMove)
                {
                    source.SetAnimatorTrigger(pounceOutTrigger);
                    // Both failure paths play the same trigger and wait 0.05 seconds before
                    // ending.
                    yield return new WaitForSeconds(0.05f);
                    yield break;
                }

                var moveSquare = this.FindBestSquare(source, target);
                if (moveSquare.Equals(SquareId.Invalid))
                {
                    source.SetAnimatorTrigger(pounceOutTrigger);
                    yield return new WaitForSeconds(0.05f);
                    yield break;
                }
                source.SetLookAtTarget(target.Position);
                yield return MoveFromSquareToSquare(source, boardModule.GetSquareIdFromEntity(source), moveSquare);
                // Facing is set again after the slide, since MoveFromSquareToSquare turns the
                // entity along its travel direction.
                source.SetLookAtTarget(target.Position);

                // originSquareId was captured before any movement and is passed as the square
                // being left.
                Func<IEnumerator> routine = boardModule.MoveEntityToSquare(originSquareId, moveSquare, source);
                if (routine != null)
                {
                    yield return routine();
                }

                GameEngine.Module<IAchievementModule>().IncrementKotharPounceCount(source);
            }

            yield return null;
        }

        private SquareId FindBestSquare(IEntity source, IEntity target)
        {
            var sourceSquare = boardModule.GetSquareIdFromEntity(source);
            var targetSquare = boardModule.GetSquareIdFromEntity(target);
            // Candidates are squares the board allows around the target's square within range,
            // queried with the target as the moving entity.
            var availableSquares = boardModule.GetAvailableSquaresForMovement(target, targetSquare, this.range);

            SquareId chosenSquare = SquareId.Invalid;
            int distance = int.MaxValue;
            var closestSquares = new List<SquareId>();

            foreach (var square in availableSquares)
            {
                // Distance is the larger of the x and y gaps: from (2,5) to (4,6) it is 2.
                var diff = Math.Abs(sourceSquare.x - square.x) 
                    > Math.Abs(sourceSquare.y - square.y) ? Math.Abs(sourceSquare.x - square.x) : Math.Abs(sourceSquare.y - square.y);

                // Squares tied for the smallest distance are kept; a strictly closer one clears
                // the list first.
                if(diff <= distance)
                {
                    if (diff < distance)
                    {
                        closestSquares.Clear();
                        distance = diff;
                    }
                    closestSquares.Add(square);
                }
            }

            foreach (var square in closestSquares)
            {
                // The first tied square sharing a row or column with the target wins; if none
                // does, the last tied square is used, and no candidates leave Invalid.
                if (square.x == targetSquare.x || square.y == targetSquare.y)
                {
                    chosenSquare = square;
                    break;
                }
                else
                {
                    chosenSquare = square;
                }
            }

            return chosenSquare;
        }

        protected virtual IEnumerator MoveFromSquareToSquare(IEntity entity, SquareId start, SquareId end, bool lookAtTarget = true)
        {
            float dist = 0;
            float ratio = 0;

            Vector3 startPos = boardModule.GetPositionFromSquareId(start);
            Vector3 endPos = boardModule.GetPositionFromSquareId(end);
            float totalDist = Vector3.Distance(startPos, endPos);

            var phasesModule = GameEngine.Module<IGamePhasesModule>();
            var cameraModule = GameEngine.Module<ICameraModule>();
            cameraModule.HookMovementSphere(() => entity.Position);

            // Centers large entities on their footprint: size 2 with square length 1 shifts both
            // ends by 0.5 on x and z.
            float posOffset = (entity.Size - 1) / 2f * boardModule.SquareLength;
            startPos.x += posOffset;
            startPos.z += posOffset;
            endPos.x += posOffset;
            endPos.z += posOffset;

            Vector3 dir = endPos - startPos;

            if(lookAtTarget)
            {
                entity.Transform.rotation = Quaternion.LookRotation(dir);
            }

            animationTriggered = false;

            // Progress grows by speed times frame time: at 7 units per second a 3.5-unit slide
            // takes about half a second. Lerp clamps, so the overshooting last frame lands on
            // endPos, which is set again after the loop.
            while (ratio <= 1)
            {
                dist += speed * Time.deltaTime;
                ratio = dist / totalDist;

                entity.Position = Vector3.Lerp(startPos, endPos, ratio);

                // Fires once, on the first frame whose ratio is at or below
                // pounceOutMovementRatio.
                if (ratio <= pounceOutMovementRatio && !animationTriggered)
                {
                    animationTriggered = true;
                    entity.SetAnimatorTrigger(pounceOutTrigger);
                }

                yield return null;
            }

            entity.Position = endPos;

            // The camera follows the hooked entity position only while sliding; afterwards it is
            // released and the phases module focuses on the landing point.
            cameraModule.ReleaseMovementSphere();
            yield return phasesModule.FocusCameraOnPosition(entity.Position);
        }
    }
}

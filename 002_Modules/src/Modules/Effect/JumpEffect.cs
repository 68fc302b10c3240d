/*
 * Effect that lets the player move a character by jumping to a chosen square. PerformEffect shows
 * the reachable squares, turns on the square selector and waits frame by frame. The click handler
 * and two animation-event handlers then carry the jump forward, and the last one sets actionOver
 * to release that wait. The instance fields hold the state of one jump between callbacks and are
 * reset at the end.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Board;
using Modules.Character;
using UnityEngine;

namespace Modules.Effect
{
    public class JumpEffect : BaseEffect
    {
        /// <summary>
        /// Shared by all instances: set when any jump starts and cleared only when its landing
        /// animation ends.
        /// </summary>
        public static bool jumpInProgress = false;

        [SerializeField]
        protected EBaseEffectTarget entity;
        [SerializeField]
        protected PathfindingRange maxRange;
        [SerializeField]
        protected PathfindingFilter filter;

        private IEntity target;
        private SquareId startSquare, endSquare;

        private bool actionOver;
        private GameObject moveGizmo;
        private List<SquareId> moveSquares = new List<SquareId>();

        private IBoardModule boardModule;
        private IGamePhasesModule gamePhasesModule;

        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            jumpInProgress = true;
            boardModule = GameEngine.Module<IBoardModule>();
            gamePhasesModule = GameEngine.Module<IGamePhasesModule>();

            // The target must be a BaseCharacter for the animation calls that follow; the as casts
            // give null otherwise.
            target = entity == EBaseEffectTarget.Source ? args.Source as BaseCharacter : args.Target as BaseCharacter;
            startSquare = boardModule.GetSquareIdFromEntity(target);

            ShowValidSquares();
            gamePhasesModule.ActivateSquareSelector();

            // Subscribed after the squares are shown, so moveSquares is filled before the first
            // click is checked.
            gamePhasesModule.SquareRaySelector.OnClick += OnSquareClick;

            while (!actionOver)
            {
                yield return null;
            }

            // Per-jump state is cleared so the same component can run another jump.
            target = null;
            endSquare = null;
            actionOver = false;
            moveGizmo = null;
            boardModule = null;
            gamePhasesModule = null;

            yield return null;
        }

        private void ShowValidSquares()
        {
            if(moveGizmo != null)
                Destroy(moveGizmo);

            var sourceTileId = boardModule.GetSquareIdFromEntity(target);
            // The reachable squares come from movement pathfinding within maxRange and filter, and
            // they are the only squares OnSquareClick accepts.
            moveSquares = boardModule.GetAvailableSquaresForMovement(target, sourceTileId, maxRange, filter, true, true);

            // Without a configured prefab, a red gizmo in the path material is drawn instead.
            if(gamePhasesModule.Config.ValidPathPrefab == null)
                moveGizmo = BoardUtil.DrawGizmos(Color.red, moveSquares, 0.3f, 0.475f, gamePhasesModule.Config.ValidPathMaterial);
            else
                moveGizmo = CreateValidPathVisual(moveSquares);
        }

        private GameObject CreateValidPathVisual(List<SquareId> moveSquares)
        {
            GameObject prefab = gamePhasesModule.Config.ValidPathPrefab;

            // All markers share one parent, so destroying moveGizmo removes them together.
            GameObject container = new GameObject("PathContainer");
            foreach (SquareId square in moveSquares)
            {
                Vector3 pos = boardModule.GetPositionFromSquareId(square);
                GameObject go = GameObject.Instantiate(prefab);
                go.transform.SetParent(container.transform);
                go.transform.position = pos;
            }

            return container;
        }

        private void OnSquareClick(SquareId squareId)
        {
            if (!moveSquares.Contains(squareId))
                return;

            if (moveGizmo != null)
                Destroy(moveGizmo);

            target.SetLookAtTarget(boardModule.GetPositionFromSquareId(squareId));
            target.SetAnimatorTrigger("JumpIn");
            // Animation events carry the jump forward: JumpIn plays until its next step event, and
            // then OnAnimationStepReached starts JumpOut.
            target.Visual.GetComponent<TriggerAnimationEvent>().AnimationStepReached += OnAnimationStepReached;

            endSquare = squareId;

            // Unsubscribing here means only one choice is accepted per jump.
            gamePhasesModule.SquareRaySelector.OnClick -= OnSquareClick;
        }

        private void OnAnimationStepReached(object sender, string trigger)
        {
            // Reacts to the first step event whatever its name and removes itself, so it runs only
            // once per jump.
            target.Visual.GetComponent<TriggerAnimationEvent>().AnimationStepReached -= OnAnimationStepReached;
            target.SetAnimatorTrigger("JumpOut");
            target.Visual.GetComponent<TriggerAnimationEvent>().AnimationStepReached += OnActionDone;
        }

        private void OnActionDone(object sender, string trigger)
        {
            // AnimationStarted moves the visual to the landing square; AnimationDone commits the
            // board move, releases the wait in PerformEffect and detaches this handler.
            if (trigger == "AnimationDone")
            {
                var enumerator = boardModule.MoveEntityToSquare(startSquare, endSquare, target);
                if (enumerator != null)
                {
                    // MoveEntityToSquare returns a delegate whose result runs on the engine
                    // coroutine runner; PerformEffect does not wait for it.
                    GameEngine.CoroutineRunner.Invoke(enumerator());
                }

                actionOver = true;
                jumpInProgress = false;

                target.Visual.GetComponent<TriggerAnimationEvent>().AnimationStepReached -= OnActionDone;
            }
            else if (trigger == "AnimationStarted")
            {
                target.Position = boardModule.GetPositionFromSquareId(endSquare);
            }
        }
    }
}

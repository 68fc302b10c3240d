/*
 * Base class for effects that move the source entity to another tile with a vanish, slide and
 * reappear sequence. Subclasses supply FindTileToTeleport, an ordered list of candidate tiles, and
 * FindSquareToTeleport takes the first empty square of the first tile that has one. PerformEffect
 * checks whether the source may move, plays the hidden slide between the two square positions with
 * the camera following, and then updates the board position. IsThereEntityToAvoidOnTile lets
 * subclasses reject tiles that hold entities matching entitiesToAvoid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Interface;
using Modules.Behaviours;
using UnityEngine;

namespace Modules.Effect
{
    public abstract class TeleportEffect : BaseEffect
    {
        [SerializeField]
        private List<TargetValidationBlock> entitiesToAvoid = TargetValidationBlock.GetDefaultTargetValidationBlocks();

        [SerializeField]
        protected float duration = 0.2f;

        [SerializeField]
        protected float teleportInAnimDuration = 1f;

        [SerializeField]
        protected string teleportInTrigger = string.Empty;

        [SerializeField]
        protected string teleportOutTrigger = string.Empty;

        /// <summary>
        /// Slide speed in units per second, recomputed on each move from the distance and the
        /// duration.
        /// </summary>
        protected float speed;

        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            SquareId square = FindSquareToTeleport(args.Source);
            // NotifyMoveDone is called before the canMove check, so it runs even when the teleport
            // is skipped.
            var canMove = args.Source.CanMove(true);
            args.Source.NotifyMoveDone();

            if (!canMove)
            {
                yield break;
            }

            if (square != null)
            {
                SquareId sourceSquareId = boardModule.GetSquareIdFromEntity(args.Source);
                // The visual slide runs first and the board records the new square only
                // afterwards. MoveEntityToSquare may return null, in which case there is nothing
                // to wait for.
                yield return MoveFromSquareToSquare(args.Source, sourceSquareId, square);
                var routine = boardModule.MoveEntityToSquare(sourceSquareId, square, args.Source);
                if (routine != null)
                {
                    yield return routine;
                }
            }
            else
            {
                Debug.LogWarning("The source cannot be teleported. No available square found.");
            }

            yield return null;
        }

        protected abstract List<TileId> FindTileToTeleport(IEntity source);

        protected IEnumerator MoveFromSquareToSquare(IEntity entity, SquareId start, SquareId end)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            entity.SetAnimatorTrigger(teleportInTrigger);
            yield return new WaitForSeconds(teleportInAnimDuration);

            EnableSourceEntityVisual(entity, false);
            var dist = 0f;
            var ratio = 0f;
            Vector3 startPos = boardModule.GetPositionFromSquareId(start);
            Vector3 endPos = boardModule.GetPositionFromSquareId(end);
            var totalDist = Vector3.Distance(startPos, endPos);

            GameEngine.Module<ICameraModule>().HookMovementSphere(() => entity.Position);

            // Shifts both end points by half of the extra footprint so that larger entities stay
            // centred. Size 3 with a square length of 2 gives (3 - 1) / 2 * 2 = 2 on x and z; size
            // 1 gives 0.
            var posOffset = (entity.Size - 1) / 2f * boardModule.SquareLength;
            startPos.x += posOffset;
            startPos.z += posOffset;
            endPos.x += posOffset;
            endPos.z += posOffset;

            Vector3 dir = endPos - startPos;
            entity.Transform.rotation = Quaternion.LookRotation(dir);

            // Example: a distance of 4 over the default 0.2 seconds gives a speed of 20. At 60
            // frames per second each frame advances about 0.33 units, so the slide takes about 13
            // frames.
            speed = totalDist / duration;

            while (ratio <= 1)
            {
                dist += speed * Time.deltaTime;
                ratio = dist / totalDist;

                entity.Position = Vector3.Lerp(startPos, endPos, ratio);
                yield return null;
            }

            // ratio usually overshoots 1 on the last frame, so the position is snapped to the
            // exact end point.
            entity.Position = endPos;

            GameEngine.Module<ICameraModule>().ReleaseMovementSphere();
            EnableSourceEntityVisual(entity, true);
            entity.SetAnimatorTrigger(teleportOutTrigger);
            yield return GameEngine.Module<IGamePhasesModule>().FocusCameraOnPosition(entity.Position);
        }

        protected void EnableSourceEntityVisual(IEntity entity, bool active)
        {
            entity.Visual.SetActive(active);
            HudScreen hud = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(Core.Enum.EScreen.Hud);
            hud.EnableLifeBar(entity, active);
        }

        /// <summary>
        /// Returns null when no candidate tile has an empty square, which PerformEffect logs as a
        /// warning.
        /// </summary>
        protected SquareId FindSquareToTeleport(IEntity source)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            List<TileId> tiles = FindTileToTeleport(source);

            foreach (TileId tile in tiles)
            {
                List<SquareId> squareList = boardModule.GetEmptySquares(tile);
                if (squareList.Count > 0)
                {
                    return squareList[0];
                }
            }

            return null;
        }

        protected bool IsThereEntityToAvoidOnTile(IEntity source, TileId tile)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            List<IEntity> list = new List<IEntity>();
            foreach (TargetValidationBlock toAvoid in entitiesToAvoid)
            {
                list.AddRange(boardModule
                    .GetEntityOnTile(tile, toAvoid.EntityValidation, source.TeamId).ToList());
            }

            return list.Count > 0;
        }
    }
}

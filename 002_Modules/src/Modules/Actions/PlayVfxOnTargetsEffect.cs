/*
 * Spawns a visual effect at positions chosen by the serialized target mode. Depending on the wait
 * mode, it then keeps the coroutine running for a fixed time or until every spawned effect reports
 * it is done. PerformEffect passes the source, target and targeted square to AnalyseTargetMode.
 * AnalyseTargetMode wraps the chosen entity in a one-item list and sends it to a tile-based,
 * entity-based or square-based spawner. Each spawner collects the VfxObjects it creates and passes
 * them to WaitVfxRoutine, which picks how to wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using Modules.Effect;
using Modules.Vfx;
using UnityEngine;

namespace Modules.Actions
{
    public class PlayVfxOnTargetsEffect : BaseEffect
    {
        #region Fields
		public enum EVfxTargetMode
		{
			SourceTile,
			Source,
			TargetsTiles,
			EachTarget,
			TargetedSquare
		}
        [SerializeField][IdFromDatabase(typeof(GenericId))] private GenericId vfxId;
        [SerializeField] private EVfxTargetMode targetMode;
		public enum EVfxWaitMode
		{
			None,
			WaitEnding,
			Duration
		}
		[SerializeField] private EVfxWaitMode waitMode;
		[SerializeField] bool parentToEntity;
        [SerializeField] private VfxArguments args;
        [SerializeField] private float waitDuration = -1;
        #endregion Fields

        #region Base Effect
        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            yield return AnalyseTargetMode(args.Source, args.Target, args.SquareTarget);
        }

        IEnumerator AnalyseTargetMode(IEntity source, IEntity availableTarget, SquareId targetedSquare)
        {
            // SourceTile and TargetsTiles place the effect at the position the board gives for the
            // entity's tile, while Source and EachTarget place it on the entity itself.
            // TargetedSquare ignores entities and uses the square from the arguments.
            switch (targetMode)
            {
				case EVfxTargetMode.SourceTile:
                    List<IEntity> targets = new List<IEntity>();
                    targets.Add(source);
					yield return PlayVfxOnTiles(targets);
                    break;
				case EVfxTargetMode.Source:
                    targets = new List<IEntity>();
                    targets.Add(source);
				    yield return PlayVfxOnEachTargets(targets);
                    break;
				case EVfxTargetMode.TargetsTiles:
                    targets = new List<IEntity>();
                    targets.Add(availableTarget);
					yield return PlayVfxOnTiles(targets);
                    break;
				case EVfxTargetMode.EachTarget:
                    targets = new List<IEntity>();
                    targets.Add(availableTarget);
					yield return PlayVfxOnEachTargets(targets);
                    break;
				case EVfxTargetMode.TargetedSquare:
					yield return PlayVfxOnTargetedSquare(targetedSquare);
                    break;
            }   
        }

        /// <summary>
        /// Logs each entity with its tile, then spawns one effect per distinct tile at the position
        /// the board returns for that tile.
        /// </summary>
        IEnumerator PlayVfxOnTiles(List<IEntity> targets)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            IVfxModule vfxModule = GameEngine.Module<IVfxModule>();
            foreach (IEntity a in targets) {
                Debug.Log(a +" : "+ boardModule.GetTileIdFromPosition(a.Position));
            }
            // Tiles are deduplicated, so two entities standing on the same tile get one effect,
            // not two.
            List<TileId> targetTiles = GetTargetsTiles(targets);
            List<VfxObject> vfxs = new List<VfxObject>(targetTiles.Count);
            foreach (TileId tile in targetTiles)
            {
                Vector3 position = boardModule.GetPositionFromTileId(tile);
                vfxs.Add(vfxModule.SpawnVfx(position, vfxId, args));
            }
			yield return WaitVfxRoutine(vfxs);
        }

        private List<TileId> GetTargetsTiles(List<IEntity> targets)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            List<TileId> targetTiles = new List<TileId>(targets.Count);
            foreach (IEntity a in targets)
            {
                TileId targetTile = boardModule.GetTileIdFromPosition(a.Position);
                if (!targetTiles.Contains(targetTile))
                {
                    targetTiles.Add(targetTile);
                }
            }
            return targetTiles;
        }

        IEnumerator PlayVfxOnEachTargets(List<IEntity> targets)
        {
            IVfxModule vfxModule = GameEngine.Module<IVfxModule>();
            List<VfxObject> vfxs = new List<VfxObject>(targets.Count);
            foreach (IEntity a in targets)
            {
				// With parentToEntity the effect is spawned with the entity's Transform instead of
				// a fixed world position.
				if (parentToEntity) {
					vfxs.Add (vfxModule.SpawnVfx (a.Transform, vfxId, args));
				} else {
					vfxs.Add(vfxModule.SpawnVfx(a.Position, vfxId, args));	
				}
            }
			yield return WaitVfxRoutine(vfxs);
        }

		private IEnumerator PlayVfxOnTargetedSquare(SquareId targetedSquare)
		{
			IVfxModule vfxModule = GameEngine.Module<IVfxModule>();
			Vector3 position = GameEngine.Module<IBoardModule> ().GetPositionFromSquareId (targetedSquare);
            List<VfxObject> vfxs = new List<VfxObject>(1)
            {
			    vfxModule.SpawnVfx(position, vfxId, args)
            };
			yield return WaitVfxRoutine(vfxs);
		}

		IEnumerator WaitVfxRoutine(List<VfxObject> vfxs)
		{
			// With None, or any value not listed, the method returns at once and leaves the
			// spawned effects running on their own. Duration waits waitDuration seconds.
			switch (waitMode) {
			case EVfxWaitMode.Duration:
				yield return new WaitForSeconds (waitDuration);
				break;
			case EVfxWaitMode.WaitEnding:
				yield return WaitVfxEnding (vfxs);
				break;
			}
		}

		IEnumerator WaitVfxEnding(List<VfxObject> vfxs)
		{
			// Counts one pending effect per subscription and decrements on each OnVfxDone. For
			// example, three effects need three done events before the loop ends, and an empty
			// list ends it immediately.
			int waitCount = 0;
			VfxObject.OnVfxDoneEvent onDone = delegate {
				waitCount -- ;
			};
			foreach (var vfx in vfxs) {
				waitCount ++;
				vfx.OnVfxDone += onDone;
			}

			while (waitCount > 0) {
				yield return null;
			}
		}
        #endregion
    }
}

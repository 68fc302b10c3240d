/*
 * Spawns a configured visual effect at positions picked by the target mode, then optionally waits
 * before finishing. DoBehaviour hands off to AnalyseTargetMode, which routes either to
 * PlayVfxOnTiles or to PlayVfxOnEachTargets. PlayVfxOnTiles spawns one effect per distinct tile,
 * and PlayVfxOnEachTargets spawns one per entity position. Both pass their spawned effects to
 * WaitVfxRoutine. Each step yields the next IEnumerator, so under Unity's coroutine runner the
 * caller resumes only after the nested wait completes, and every spawn shares the serialized args.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Vfx;
using UnityEngine;

namespace Modules.Actions
{
    public class PlayVfxOnTargets : BaseBehaviour
    {
        /// <summary>
        /// Source modes act on the source alone, while the target modes use the list passed to
        /// DoBehaviour; tile modes spawn at the tile's position and the others at the entity's own
        /// position.
        /// </summary>
        public enum EVfxTargetMode
        {
            SourceTile,
            Source,
            TargetsTiles,
            EachTarget
        }

        /// <summary>
        /// None returns straight after spawning, WaitEnding waits for every effect's done event,
        /// and Duration waits waitDuration seconds.
        /// </summary>
        public enum EVfxWaitMode
        {
            None,
            WaitEnding,
            Duration
        }

        [SerializeField] private GenericId vfxId;

        [SerializeField] private EVfxTargetMode targetMode;

        [SerializeField] private EVfxWaitMode waitMode;

        [SerializeField] private VfxArguments args;

        /// <summary>
        /// Only read in Duration mode.
        /// </summary>
        [SerializeField] private float waitDuration = -1;

        public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
        {
            // WaitEnding counts on OnVfxDone firing for each effect, so playOnce is switched on
            // here; because args is a field, the flag stays on for later runs.
            args.playOnce |= waitMode == EVfxWaitMode.WaitEnding;

            // An invalid id skips both spawning and waiting.
            if (vfxId.IsValid) yield return AnalyseTargetMode(source, availableTargets);

            // One extra frame is yielded in every case, after any wait.
            yield return null;
        }

        private IEnumerator AnalyseTargetMode(IEntity source, List<IEntity> availableTargets)
        {
            switch (targetMode)
            {
                case EVfxTargetMode.SourceTile:
                    // The source is wrapped in a one-element list so the source modes reuse the
                    // same routines as the target modes.
                    var singleAvailableTargetList = new List<IEntity>();
                    singleAvailableTargetList.Add(source);
                    yield return PlayVfxOnTiles(singleAvailableTargetList);
                    break;
                case EVfxTargetMode.Source:
                    singleAvailableTargetList = new List<IEntity>();
                    singleAvailableTargetList.Add(source);
                    yield return PlayVfxOnEachTargets(singleAvailableTargetList);
                    break;
                case EVfxTargetMode.TargetsTiles:
                    yield return PlayVfxOnTiles(availableTargets);
                    break;
                case EVfxTargetMode.EachTarget:
                    yield return PlayVfxOnEachTargets(availableTargets);
                    break;
            }
        }

        private IEnumerator PlayVfxOnTiles(List<IEntity> targets)
        {
            var boardModule = GameEngine.Module<IBoardModule>();
            var vfxModule = GameEngine.Module<IVfxModule>();

            // Example: three targets where two share a tile give two tile ids, so two effects
            // spawn.
            var tagetTiles = GetTargetsTiles(targets);
            var vfxs = new List<VfxObject>(tagetTiles.Count);
            foreach (var tileId in tagetTiles)
            {
                var vfxPosition = boardModule.GetPositionFromTileId(tileId);
                vfxs.Add(vfxModule.SpawnVfx(vfxPosition, vfxId, args));
            }

            yield return WaitVfxRoutine(vfxs);
        }

        private List<TileId> GetTargetsTiles(List<IEntity> targets)
        {
            var boardModule = GameEngine.Module<IBoardModule>();
            var tagetTiles = new List<TileId>(targets.Count);
            foreach (var target in targets)
            {
                var tileId = boardModule.GetTileIdFromPosition(target.Position);
                if (!tagetTiles.Contains(tileId)) tagetTiles.Add(tileId);
            }

            return tagetTiles;
        }

        private IEnumerator PlayVfxOnEachTargets(List<IEntity> targets)
        {
            var vfxModule = GameEngine.Module<IVfxModule>();

            var vfxs = new List<VfxObject>(targets.Count);
            foreach (var target in targets) vfxs.Add(vfxModule.SpawnVfx(target.Position, vfxId, args));

            yield return WaitVfxRoutine(vfxs);
        }

        private IEnumerator WaitVfxRoutine(List<VfxObject> vfxs)
        {
            switch (waitMode)
            {
                case EVfxWaitMode.Duration:
                    yield return new WaitForSeconds(waitDuration);
                    break;
                case EVfxWaitMode.WaitEnding:
                    yield return WaitVfxEnding(vfxs);
                    break;
            }
        }

        private IEnumerator WaitVfxEnding(List<VfxObject> vfxs)
        {
            // The counter rises once per subscribed effect and the shared handler lowers it; the
            // loop then yields a frame at a time until it reaches zero, and an empty list ends at
            // once.
            var waitCount = 0;
            VfxObject.OnVfxDoneEvent onDone = () => { waitCount--; };
            foreach (var vfx in vfxs)
            {
                waitCount++;
                vfx.OnVfxDone += onDone;
            }

            while (waitCount > 0) yield return null;
        }
    }
}

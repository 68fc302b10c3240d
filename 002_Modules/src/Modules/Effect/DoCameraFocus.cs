/*
 * Waits a configured delay, then gives the camera module a position context built from either the
 * source's or the target's position, and ends only when the camera module's returned routine ends.
 */
namespace Modules.Effect
{
    using Core.Enum;
    using Core.Interface;
    using Modules.Board;
    using Modules.Camera;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Focus the camera on the source or the target after a delay
    /// </summary>
    /// <seealso cref="Modules.Effect.BaseEffect" />
    public class DoCameraFocus : BaseEffect
    {
        [SerializeField]
        private EBaseEffectTarget target;

        [SerializeField]
        private bool isInstant;

        [SerializeField]
        private int speed;

        [SerializeField]
        private float delay;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            // The position is read after the wait, so it reflects where the entity stands at that
            // moment.
            yield return new WaitForSeconds(delay);
            ICameraModule cameraModule = GameEngine.Module<ICameraModule>();
            // Any setting other than Source selects the target.
            var position = target == EBaseEffectTarget.Source ? args.Source.Position : args.Target.Position;

            var context = new CameraPositionContext(isInstant, position, speed);

            yield return cameraModule.SetPositionContext(context);
        }
    }
}

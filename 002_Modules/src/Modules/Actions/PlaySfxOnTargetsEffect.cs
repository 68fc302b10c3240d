/*
 * Waits a configured delay, plays one sound through the sound module with the serialized
 * arguments, then can hold the coroutine so the effect sequence pauses after the sound.
 */
using System.Collections;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using Modules.Effect;
using Modules.Sound;
using Modules.Vfx;
using UnityEngine;

namespace Modules.Actions
{
    public class PlaySfxOnTargetsEffect : BaseEffect
    {
        #region Fields
        [SerializeField] private SoundId sfxId;
        [SerializeField] private float delayBeforeActivation;
        [SerializeField] private SoundArguments sndArg;
        /// <summary>
        /// Only a value above zero adds a wait after the sound; the default of -1, or zero, lets
        /// the effect finish on the next frame.
        /// </summary>
        [SerializeField] private float waitDuration = -1;
        #endregion Fields

        #region Base Effect
        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            ISoundModule soundModule = GameEngine.Module<ISoundModule>();

            yield return new WaitForSeconds (delayBeforeActivation);

            soundModule.PlaySound(sfxId, sndArg);

            if (waitDuration > 0) {
                yield return new WaitForSeconds (waitDuration);
            }
            yield return null;
        }
        #endregion
    }
}

/*
 * Plays one sound after delayBeforeActivation seconds and, when waitDuration is positive, holds
 * the behaviour for that many seconds more. With the default of -1 it returns right after the
 * sound starts. The source and target list are not passed to the sound call.
 */
using Core.DataTypes;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Core.Interface;
using Modules.Sound;

namespace Modules.Actions
{
    public class PlaySfxOnTargets : BaseBehaviour
    {
        [SerializeField]
        SoundId                                             sfxId;
        [SerializeField]
        float                                               delayBeforeActivation = 0;
        [SerializeField]
        SoundArguments                                      sndArg;
        [SerializeField]
        float                                               waitDuration = -1;

        public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
        {
            var soundModule = GameEngine.Module<ISoundModule>();

            yield return new WaitForSeconds(delayBeforeActivation);
            soundModule.PlaySound(sfxId, sndArg);
            if (waitDuration > 0)
            {
                yield return new WaitForSeconds(waitDuration);
            }
            yield return null;
        }
    }
}

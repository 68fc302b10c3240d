using System;
using UnityEngine;

namespace Modules.Sound
{
    /// <summary>
    /// How one sound is played. Durations are in seconds; zero means no delay, no fade, and for
    /// duration the clip's own length (or for ever for a looping sound).
    /// </summary>
    [Serializable]
    public class SoundArguments
    {
        public float delayBeforeActivation;

        public float fadeDuration;

        /// <summary>
        /// Used when the sound ends by itself and when it is disposed without instant.
        /// </summary>
        public float fadeOutDuration;

        public Vector3 positionOffset;

        public float duration;
    }
}

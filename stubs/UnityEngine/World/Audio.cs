// Stand-in for Unity's audio and video (AudioClip, AudioSource, MovieTexture): no sound or picture is output;
// a source plays for its clip's length in game time, a placeholder movie plays for zero seconds.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Length in seconds (set by the asset's data file).</summary>
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        [NonSerialized] private bool playing;
        [NonSerialized] private float startTime;

        /// <summary>True from Play until the clip's length has elapsed in game time (for ever when looping).</summary>
        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null) return false;
                return loop || Time.time - startTime < clip.length;
            }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    /// <summary>A video; the placeholder video here lasts zero seconds.</summary>
    public class MovieTexture : Texture
    {
        public AudioClip audioClip = new AudioClip();
        public float duration;
        [NonSerialized] private bool playing;
        [NonSerialized] private float startTime;

        public bool isReadyToPlay { get { return true; } }

        /// <summary>True from Play until duration has elapsed in game time.</summary>
        public bool isPlaying { get { return playing && Time.time - startTime < duration; } }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop() { playing = false; }
    }
}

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
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float spatialBlend;
        [NonSerialized] private bool playing;
        [NonSerialized] private bool paused;
        [NonSerialized] private float startTime;
        [NonSerialized] private float pausedAt;

        /// <summary>Seconds into the clip (game time since Play, scaled by pitch).</summary>
        public float time
        {
            get
            {
                if (!playing) return 0f;
                float t = ((paused ? pausedAt : Time.time) - startTime) * Math.Abs(pitch);
                if (loop && clip != null && clip.length > 0f) t %= clip.length;
                return t;
            }
            set { startTime = (paused ? pausedAt : Time.time) - value / Math.Max(Math.Abs(pitch), 1E-05f); }
        }

        /// <summary>True from Play until the clip's length has elapsed (for ever when looping), false while paused.</summary>
        public bool isPlaying
        {
            get
            {
                if (!playing || paused || clip == null) return false;
                if (loop) return true;
                return (Time.time - startTime) * Math.Abs(pitch) < clip.length;
            }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            if (playing && !paused)
            {
                paused = true;
                pausedAt = Time.time;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                startTime += Time.time - pausedAt;
            }
        }

        /// <summary>Plays a clip over the current one, without changing clip or isPlaying.</summary>
        public void PlayOneShot(AudioClip clip) { }

        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    /// <summary>A video; the placeholder video here lasts zero seconds.</summary>
    public class MovieTexture : Texture
    {
        public AudioClip audioClip = new AudioClip();
        public bool loop;
        public float duration;
        [NonSerialized] private bool playing;
        [NonSerialized] private float startTime;

        public bool isReadyToPlay { get { return true; } }

        /// <summary>True from Play until duration has elapsed in game time.</summary>
        public bool isPlaying { get { return playing && (loop || Time.time - startTime < duration); } }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Pause() { playing = false; }

        public void Stop() { playing = false; }
    }
}

using System;
using System.Collections;
using Core.DataTypes;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Modules.Sound
{
    /// <summary>
    /// A sound handed out by SoundModule.PlaySound. It waits for its clip and its delay, plays with
    /// its fades, raises OnSoundComplete when its time has run, and then destroys itself. A
    /// looping sound without a duration runs until it is disposed.
    /// </summary>
    public class SoundObject : MonoBehaviour
    {
        private SoundModule module;
        private SoundData data;
        private SoundArguments args;
        private AudioSource source;
        private IAssetRequest<AudioClip> clipRequest;
        private bool ownsClipRequest;
        private float fade;
        private bool disposed;

        /// <summary>
        /// Called once, when the sound ends by itself; not when it is disposed.
        /// </summary>
        public Action OnSoundComplete { get; set; }

        /// <summary>
        /// True once the clip is loaded, the delay has passed and the sound has started.
        /// </summary>
        public bool IsInit { get; private set; }

        /// <summary>
        /// The clip's length in seconds, known once IsInit is true.
        /// </summary>
        public float ClipDuration { get; private set; }

        internal SoundId Id { get; private set; }

        /// <summary>
        /// The clip request is unloaded with the sound only when ownsClipRequest is set; a
        /// preloaded bank keeps its own.
        /// </summary>
        internal void Play(SoundModule module, SoundId id, SoundData data, SoundArguments args, IAssetRequest<AudioClip> clipRequest, bool ownsClipRequest, Action<SoundObject> onSoundReady)
        {
            this.module = module;
            this.data = data;
            this.args = args;
            this.clipRequest = clipRequest;
            this.ownsClipRequest = ownsClipRequest;
            Id = id;

            source = GetComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = data.Loop || args.duration > 0f;

            StartCoroutine(PlayRoutine(onSoundReady));
        }

        private IEnumerator PlayRoutine(Action<SoundObject> onSoundReady)
        {
            yield return clipRequest;

            if (args.delayBeforeActivation > 0f)
            {
                yield return new WaitForSeconds(args.delayBeforeActivation);
            }

            source.clip = clipRequest.Asset;
            ClipDuration = source.clip != null ? source.clip.length : 0f;

            fade = args.fadeDuration > 0f ? 0f : 1f;
            UpdateVolume();
            source.Play();
            IsInit = true;

            if (onSoundReady != null)
            {
                onSoundReady(this);
            }

            // A negative end never comes: a looping sound without a duration plays until disposed.
            float end = args.duration > 0f ? args.duration : (data.Loop ? -1f : ClipDuration);
            float elapsed = 0f;

            while (end < 0f || elapsed < end)
            {
                fade = args.fadeDuration > 0f ? Mathf.Clamp01(elapsed / args.fadeDuration) : 1f;

                if (end >= 0f && args.fadeOutDuration > 0f)
                {
                    fade = Mathf.Min(fade, Mathf.Clamp01((end - elapsed) / args.fadeOutDuration));
                }

                UpdateVolume();

                yield return null;

                elapsed += Time.deltaTime;
            }

            source.Stop();
            disposed = true;

            if (OnSoundComplete != null)
            {
                OnSoundComplete();
            }

            Destroy(gameObject);
        }

        /// <summary>
        /// Stops the sound: at once when instant, or when it has not started, or it has no fade
        /// out; otherwise after fading out over its fadeOutDuration.
        /// </summary>
        public void Dispose(bool instant)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            StopAllCoroutines();

            if (instant || !IsInit || args.fadeOutDuration <= 0f)
            {
                source.Stop();
                Destroy(gameObject);
                return;
            }

            StartCoroutine(FadeOutRoutine());
        }

        private IEnumerator FadeOutRoutine()
        {
            float startFade = fade;

            for (float elapsed = 0f; elapsed < args.fadeOutDuration; elapsed += Time.deltaTime)
            {
                fade = startFade * (1f - elapsed / args.fadeOutDuration);
                UpdateVolume();
                yield return null;
            }

            source.Stop();
            Destroy(gameObject);
        }

        /// <summary>
        /// The volume is the fade times the entry's volume times its group's modifier (0-100).
        /// </summary>
        internal void UpdateVolume()
        {
            source.volume = fade * data.Volume * module.GetVolumeModifier(data.Type) / 100f;
        }

        private void OnDestroy()
        {
            if (module != null)
            {
                module.RemovePlayingSound(this);
            }

            if (ownsClipRequest && clipRequest != null)
            {
                clipRequest.Unload();
                clipRequest = null;
            }
        }
    }
}

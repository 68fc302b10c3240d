/*
 * Loads its config, builds a lookup of sound data by SoundId, and makes a root that survives scene
 * loads; Initialize must finish before any other call, since config, the lookup and the root are
 * set there. Each PlaySound overload creates a GameObject with an AudioSource and a SoundObject,
 * then Play hands the SoundObject its data, arguments and a clip request: the bank's shared
 * request when the id is preloaded, otherwise a new one flagged as owned by the sound. Playing
 * sounds are listed so volume refreshes and group stops can reach them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Modules.Sound
{
    using Core.Interface;
    using Core.DataTypes;

    /// <summary>
    /// Plays the sounds of its config as SoundObjects under one root kept across scenes. Clips of
    /// a preloaded bank stay loaded until the bank is unloaded; other clips load when played.
    /// Each group's volume is a modifier from 0 to 100, taken from the settings save at start.
    /// </summary>
    internal class SoundModule : BaseModule, ISoundModule
    {
        private const string RootName = "SoundModule";

        private SoundModuleConfig config;

        private IAssetRequest<SoundModuleConfig> configRequest;

        /// <summary>
        /// Empty before initialization, so CreateSound then warns and returns null for every id.
        /// </summary>
        private Dictionary<SoundId, SoundData> sounds = new Dictionary<SoundId, SoundData>();

        /// <summary>
        /// Holds only requests made by PreloadSoundBank; Play reuses one of these instead of
        /// starting a load.
        /// </summary>
        private Dictionary<SoundId, IAssetRequest<AudioClip>> bankClips = new Dictionary<SoundId, IAssetRequest<AudioClip>>();

        /// <summary>
        /// Each group starts at 100 until the settings save or SetVolumeModifier changes it;
        /// GetVolumeModifier indexes this table, so a type never set throws.
        /// </summary>
        private Dictionary<ESoundType, int> volumeModifiers = new Dictionary<ESoundType, int>
        {
            { ESoundType.Music, 100 },
            { ESoundType.Ambiance, 100 },
            { ESoundType.Sfx, 100 }
        };

        /// <summary>
        /// Sounds enter in Play and leave only through RemovePlayingSound.
        /// </summary>
        private List<SoundObject> playingSounds = new List<SoundObject>();

        private Transform root;

        public SoundModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
        {
        }

        protected override IEnumerator Initialize_Internal()
        {
            configRequest = AssetBundleModule.GetAsset<SoundModuleConfig>(moduleConfigPath);
            AddManagedRequest(configRequest);

            yield return configRequest;

            config = configRequest.Asset;

            // If two config entries give equal SoundIds, ToDictionary throws and initialization
            // stops.
            sounds = config.Sounds.ToDictionary(e => new SoundId(e.Id), e => e);

            root = new GameObject(RootName).transform;
            // The root and the sounds still under it survive scene loads; sounds moved under a
            // scene transform by the parent overloads do not.
            UnityEngine.Object.DontDestroyOnLoad(root.gameObject);
        }

        public void InitializeFromSaveGame(SettingsSave settingsSave)
        {
            SetVolumeModifier(ESoundType.Music, settingsSave.MusicVolume);
            SetVolumeModifier(ESoundType.Ambiance, settingsSave.AmbianceVolume);
            SetVolumeModifier(ESoundType.Sfx, settingsSave.SfxVolume);
            // The setters alone leave playing sounds unchanged, so this refresh applies the saved
            // volumes to sounds already playing.
            UpdatePlayingSounds();
        }

        public int GetVolumeModifier(ESoundType type)
        {
            return volumeModifiers[type];
        }

        /// <summary>
        /// Playing sounds keep their volume until UpdatePlayingSounds or their next fade step.
        /// </summary>
        public void SetVolumeModifier(ESoundType type, int modifier)
        {
            // The value is stored as given; nothing here keeps it within 0 to 100.
            volumeModifiers[type] = modifier;
        }

        public void UpdatePlayingSounds()
        {
            foreach (var sound in playingSounds)
            {
                sound.UpdateVolume();
            }
        }

        public IEnumerator PreloadSoundBank(SoundBankId bankId)
        {
            var requests = new List<IAssetRequest<AudioClip>>();

            // An entry belongs to the bank when its bank string equals bankId.ToString().
            foreach (var data in config.Sounds.Where(e => e.Bank == bankId.ToString()))
            {
                var id = new SoundId(data.Id);
                // Ids already preloaded are skipped, so preloading the same bank twice requests
                // nothing new and the second call ends at once.
                if (!bankClips.ContainsKey(id))
                {
                    var request = AssetBundleModule.GetAsset<AudioClip>(data.Clip);
                    bankClips.Add(id, request);
                    requests.Add(request);
                }
            }

            // Every request is started before any is waited on, so the loads run together and the
            // coroutine ends once the last has completed.
            foreach (var request in requests)
            {
                yield return request;
            }
        }

        /// <summary>
        /// Sounds of the bank that are playing keep their clip.
        /// </summary>
        public void UnloadSoundBank(SoundBankId bankId)
        {
            foreach (var data in config.Sounds.Where(e => e.Bank == bankId.ToString()))
            {
                var id = new SoundId(data.Id);
                IAssetRequest<AudioClip> request;
                if (bankClips.TryGetValue(id, out request))
                {
                    request.Unload();
                    // Once removed, later plays of these ids start their own request again.
                    bankClips.Remove(id);
                }
            }
        }

        /// <summary>
        /// The sound follows the child of that name, or parent itself when it has none.
        /// </summary>
        public SoundObject PlaySound(Transform parent, string childName, SoundId soundId, SoundArguments args = null, Action<SoundObject> onSoundReady = null)
        {
            // Transform.Find looks among direct children by name, or follows a path written with
            // slashes.
            var child = parent.Find(childName);
            return PlaySound(child != null ? child : parent, soundId, args, onSoundReady);
        }

        public SoundObject PlaySound(Transform parent, SoundId soundId, SoundArguments args = null, Action<SoundObject> onSoundReady = null)
        {
            args = args ?? new SoundArguments();
            // A spatial blend of 1 makes the source fully 3D, so its loudness depends on the
            // distance to the listener.
            var sound = CreateSound(soundId, 1f);

            if (sound != null)
            {
                sound.transform.SetParent(parent, false);
                // The offset is local, so the sound stays at that offset from the parent and moves
                // with it.
                sound.transform.localPosition = args.positionOffset;
                Play(sound, soundId, args, onSoundReady);
            }

            return sound;
        }

        public SoundObject PlaySound(Vector3 position, SoundId soundId, SoundArguments args = null, Action<SoundObject> onSoundReady = null)
        {
            args = args ?? new SoundArguments();
            var sound = CreateSound(soundId, 1f);

            if (sound != null)
            {
                // The offset is added in world space and the sound stays under the root, so it
                // follows nothing.
                sound.transform.position = position + args.positionOffset;
                Play(sound, soundId, args, onSoundReady);
            }

            return sound;
        }

        /// <summary>
        /// A 2D sound: it is heard the same wherever the listener is.
        /// </summary>
        public SoundObject PlaySound(SoundId soundId, SoundArguments args = null, Action<SoundObject> onSoundReady = null)
        {
            args = args ?? new SoundArguments();
            var sound = CreateSound(soundId, 0f);

            if (sound != null)
            {
                Play(sound, soundId, args, onSoundReady);
            }

            return sound;
        }

        /// <summary>
        /// Every playing sound of this id fades out as its arguments say.
        /// </summary>
        public void StopSoundGroup(SoundId soundId)
        {
            // ToList takes a copy first, so the loop is not broken if disposing a sound changes
            // playingSounds.
            foreach (var sound in playingSounds.Where(e => e.Id == soundId).ToList())
            {
                sound.Dispose(false);
            }
        }

        internal void RemovePlayingSound(SoundObject sound)
        {
            playingSounds.Remove(sound);
        }

        /// <summary>
        /// Returns null, with a warning, for an id that is not in the config.
        /// </summary>
        private SoundObject CreateSound(SoundId soundId, float spatialBlend)
        {
            if (!sounds.ContainsKey(soundId))
            {
                Debug.LogWarning(string.Format("SoundModule.PlaySound: no sound with id {0}.", soundId));
                return null;
            }

            // The object is named after the id and starts under the root.
            var go = new GameObject(soundId.ToString());
            go.transform.SetParent(root, false);

            var source = go.AddComponent<AudioSource>();
            source.spatialBlend = spatialBlend;

            return go.AddComponent<SoundObject>();
        }

        private void Play(SoundObject sound, SoundId soundId, SoundArguments args, Action<SoundObject> onSoundReady)
        {
            var data = sounds[soundId];
            IAssetRequest<AudioClip> clipRequest;
            // The flag is true exactly when the id has no preloaded request; for example, after
            // PreloadSoundBank has loaded its bank the shared request is passed with false,
            // otherwise a fresh request made for this play alone is passed with true.
            bool ownsClipRequest = !bankClips.TryGetValue(soundId, out clipRequest);

            if (ownsClipRequest)
            {
                clipRequest = AssetBundleModule.GetAsset<AudioClip>(data.Clip);
            }

            // The sound is listed before it starts, so it is already in the list when PlaySound
            // returns.
            playingSounds.Add(sound);
            sound.Play(this, soundId, data, args, clipRequest, ownsClipRequest, onSoundReady);
        }

        public override void Dispose()
        {
            // Only bank requests are unloaded here; requests owned by sounds and the playingSounds
            // list are left as they are.
            foreach (var request in bankClips.Values)
            {
                request.Unload();
            }

            bankClips.Clear();

            if (root != null)
            {
                // Destroying the root destroys the sound objects still under it; root is set to
                // null so a second Dispose skips this.
                UnityEngine.Object.Destroy(root.gameObject);
                root = null;
            }

            base.Dispose();
        }
    }
}

/*
 * Drives scene-wide lighting changes between named ambience presets loaded from a config asset.
 * Initialize_Internal loads the config, selects the "Default" preset and starts a loop that ticks
 * the current preset's gradients once per frame. ApplyAmbience picks a target preset.
 * AdjustRenderOptions then stops the running transitions, snapshots the live render settings and
 * vignette, and starts three coroutines: camera vignette, ambient/background/light colours, and
 * fog. Registered lights and background materials are what those coroutines recolour, and the two
 * lerp coroutines share the RemoveFlag counter.
 */
using System.Collections;
using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

#pragma warning disable 618

// ReSharper disable once CheckNamespace
namespace Modules.Ambience
{
    // ReSharper disable once InconsistentNaming
    public class AmbienceModule : BaseModule, IAmbienceModule
    {
        private const string DEFAULT_AMBIENCE = "Default";
        /// <summary>
        /// Preset list from the config; ApplyAmbience searches it by Id.
        /// </summary>
        private AmbienceInfo[] ambiences;
        /// <summary>
        /// The preset being shown or blended toward; null until a "Default" preset is parsed.
        /// </summary>
        private AmbienceInfo currentAmbience;
        private float interpolationTime = 1f;
        private IAssetRequest<AmbienceModuleConfig> moduleConfigRequest;

        private readonly List<Light> currentLights = new List<Light>();
        private Core.Interface.ICameraModule cameraModule;
        private readonly List<Material> currentMaterials = new List<Material>();
        private Color sunColor;
        /// <summary>
        /// SmoothDamp velocity state for the fog start and end distances, kept across frames and
        /// across transitions.
        /// </summary>
        private float distanceStartVelocity;
        private float distanceEndVelocity;
        /// <summary>
        /// Handles of the coroutines started by the latest AdjustRenderOptions call, kept so the
        /// next call can stop them.
        /// </summary>
        private readonly List<Coroutine> updateAmbiences = new List<Coroutine>();
        /// <summary>
        /// One entry per running lerp coroutine; RemoveFlag pops one and drops the handles when
        /// none remain.
        /// </summary>
        private readonly List<bool> clearFlags = new List<bool>();

        public AmbienceModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
        {
            this.moduleConfigPath = moduleConfigPath;
            // The camera module is cached here and used to start the vignette transition.
            this.cameraModule = GameEngine.Module<Core.Interface.ICameraModule>();
        }

        protected override IEnumerator Initialize_Internal()
        {
            moduleConfigRequest = AssetBundleModule.GetAsset<AmbienceModuleConfig>(moduleConfigPath);
            // Waits for the asset request to finish before the config asset is read.
            yield return moduleConfigRequest;

            ParseAmbiences(moduleConfigRequest.Asset);

            // The gradient tick loop starts only after parsing and runs for the module's lifetime.
            StartCoroutine(Update_Internal());
        }

        private IEnumerator Update_Internal()
        {
            while (true)
            {
                if (currentAmbience != null)
                {
                    currentAmbience.UpdateGradients();
                }

                yield return null;
            }
        }

        private void ParseAmbiences(AmbienceModuleConfig config)
        {
            interpolationTime = config.InterpolationTime;
            ambiences = config.Ambiences;
            // Every entry is scanned without breaking, so if several have Id "Default" the last
            // one wins; with none, currentAmbience stays null.
            for (var i = 0; i < ambiences.Length; ++i)
            {
                if (ambiences[i].Id == DEFAULT_AMBIENCE)
                {
                    currentAmbience = ambiences[i];
                }
            }
        }

        public void RegisterBackground(Material material)
        {
            if (!currentMaterials.Contains(material))
            {
                currentMaterials.Add(material);
            }
        }

        public void RegisterLight(Light light)
        {
            if (!currentLights.Contains(light))
            {
                currentLights.Add(light);
            }
        }

        public void UnregisterLight(Light light)
        {
            currentLights.Remove(light);
        }

        /// <summary>
        /// Returns the active preset. Asking for the active Id only logs a warning. An unknown Id
        /// falls back to "Default", and if that is also missing nothing changes.
        /// </summary>
        public AmbienceInfo ApplyAmbience(string id)
        {
            if (currentAmbience.Id == id)
            {
                Debug.LogWarning("Ambience already set.");
                return currentAmbience;
            }

            var found = false;
            for (var i = 0; i < ambiences.Length; ++i)
            {
                if (ambiences[i].Id == id)
                {
                    found = true;
                    AdjustRenderOptions(currentAmbience, ambiences[i]);
                    break;
                }
            }

            if (!found)
            {
                for (var j = 0; j < ambiences.Length; ++j)
                {
                    if (ambiences[j].Id == DEFAULT_AMBIENCE)
                    {
                        AdjustRenderOptions(currentAmbience, ambiences[j]);
                        break;
                    }
                }
            }

            return currentAmbience != null ? currentAmbience : null;
        }

        private void AdjustRenderOptions(AmbienceInfo startAmbience, AmbienceInfo endAmbience)
        {
            // currentAmbience switches at once, before any blending, so GetCurrentAmbience reports
            // the target while the transition is still running.
            currentAmbience = endAmbience;
            // StopCoroutine isn't operating in disabled state.
            for (var i = updateAmbiences.Count - 1; i >= 0; i--)
            {
                if (updateAmbiences[i] == null)
                {
                    continue;
                }

                // Handles are walked backwards and nulls are skipped; each remaining one goes to
                // GameEngine.CoroutineStopper.
                GameEngine.CoroutineStopper(updateAmbiences[i]);
            }

            var startVignette = GameEngine.Module<Core.Interface.ICameraModule>().GetCameraVignetteInfo();
            // The start state is a fresh preset built from the live RenderSettings ambient and fog
            // values and the camera's current vignette. An interrupted transition therefore
            // continues from what is on screen.
            var defaultEnvironment = ScriptableObject.CreateInstance<AmbienceInfo>();
            defaultEnvironment.SetInfo
            (
                RenderSettings.ambientLight, null,
                Color.white, null, 0f,
                RenderSettings.fogColor, RenderSettings.fogStartDistance, RenderSettings.fogEndDistance
                , startVignette.VignetteColorOut, null, startVignette.VignetteColorCenter, null, startVignette.VignetteIntensity,
                startVignette.VignetteSize, Color.white);

            // Handles are dropped after stopping, so only the new coroutines are tracked.
            updateAmbiences.Clear();

            // The gradient handler is removed first and LerpAmbiences re-adds it only after its
            // blend ends, so the gradient does not overwrite the colour lerp and returning to this
            // preset does not stack a second subscription.
            endAmbience.SunGradient.OnColorUpdate -= SunGradient;
            updateAmbiences.Add(StartCoroutine(cameraModule.SetCameraVignette(endAmbience)));
            updateAmbiences.Add(StartCoroutine(LerpAmbiences(defaultEnvironment, endAmbience)));
            updateAmbiences.Add(StartCoroutine(LerpFogs(defaultEnvironment, endAmbience)));
        }

        private IEnumerator LerpAmbiences(AmbienceInfo startAmbience, AmbienceInfo endAmbience)
        {
            // Marks this coroutine as running for RemoveFlag.
            clearFlags.Add(true);
            var startAmbientColor = startAmbience.AmbientColor;
            var startBackgroundColor = startAmbience.BackgroundColor;
            var startLightColor = startAmbience.SunColor;
            var startLightIntensity = startAmbience.SunIntensity;
            var startTime = 0f;
            while (startTime < interpolationTime)
            {
                startTime += Time.deltaTime;
                // t rises by deltaTime/interpolationTime each frame; with 1 s at 60 fps that is
                // about 0.0167 a frame over about 60 frames. The last frame can overshoot 1, and
                // Color.Lerp and Mathf.Lerp clamp it.
                var t = startTime / interpolationTime;
                RenderSettings.ambientLight = Color.Lerp(startAmbientColor, endAmbience.AmbientColor, t);
                for (var i = 0; i < currentMaterials.Count; i++)
                {
                    // Every registered material gets the blended colour in its "BackgroundColor"
                    // property each frame.
                    currentMaterials[i].SetColor("BackgroundColor", Color.Lerp(startBackgroundColor, endAmbience.BackgroundColor, t));
                }

                for (var i = 0; i < currentLights.Count; i++)
                {
                    // Null or destroyed lights are skipped, because a light leaves the list only
                    // when UnregisterLight is called.
                    if (currentLights[i] == null)
                    {
                        continue;
                    }

                    currentLights[i].intensity = Mathf.Lerp(startLightIntensity, endAmbience.SunIntensity, t);
                    currentLights[i].color = Color.Lerp(startLightColor, endAmbience.SunColor, t);
                }

                yield return null;
            }

            // Once the blend ends, a preset that uses a gradient hands light colour over to
            // SunGradient.
            if (endAmbience.SunGradient.UseGradient)
            {
                endAmbience.SunGradient.OnColorUpdate += SunGradient;
            }

            RemoveFlag();
        }

        private IEnumerator LerpFogs(AmbienceInfo startAmbience, AmbienceInfo endAmbience)
        {
            clearFlags.Add(true);
            var startFogColor = startAmbience.FogColor;
            var startfogDistanceStart = startAmbience.FogStartDistance;
            var startfogDistanceEnd = startAmbience.FogEndDistance;
            var startTime = 0f;
            // Fog uses the target preset's own FogLerpTime, so the fog and colour coroutines can
            // finish at different times.
            while (startTime < endAmbience.FogLerpTime)
            {
                startTime += Time.deltaTime;
                var t = startTime / endAmbience.FogLerpTime;
                RenderSettings.fogColor = Color.Lerp(startFogColor, endAmbience.FogColor, t);
                // The smooth time is 1 - t, which shrinks toward zero as the blend nears its end;
                // at t = 0.75 it is 0.25 s. The current value passed in is the snapshot each
                // frame, not last frame's distance.
                RenderSettings.fogStartDistance = Mathf.SmoothDamp(startfogDistanceStart, endAmbience.FogStartDistance,
                    ref distanceStartVelocity, 1f - t);
                RenderSettings.fogEndDistance = Mathf.SmoothDamp(startfogDistanceEnd, endAmbience.FogEndDistance, ref distanceEndVelocity,
                    1f - t);
                yield return null;
            }

            RemoveFlag();
        }

        private void RemoveFlag()
        {
            // Pops one running-lerp entry; once both lerps of a transition have finished, the
            // tracked handles are discarded.
            clearFlags.RemoveAt(0);
            if (clearFlags.Count == 0)
            {
                updateAmbiences.Clear();
            }
        }

        private void SunGradient(float t, Color color)
        {
            // Blends from the last applied sun colour by t, so the light eases toward the gradient
            // value; at t = 0.5, going from black to white gives mid grey.
            sunColor = Color.Lerp(sunColor, color, t);
            for (int i = 0; i < currentLights.Count; i++)
            {
                currentLights[i].color = sunColor;
            }
        }

        public float GetInterpolationTime()
        {
            return interpolationTime;
        }

        public AmbienceInfo GetCurrentAmbience()
        {
            return currentAmbience;
        }

        public override void Dispose()
        {
            // Releases the loaded config asset before base disposal.
            moduleConfigRequest.Unload();
            moduleConfigRequest = null;
            base.Dispose();
        }
    }
}

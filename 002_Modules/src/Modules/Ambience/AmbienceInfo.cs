/*
 * Stores one ambience setting as an asset: ambient, sun, fog, vignette and background colours, fog
 * distances and lerp time, sun and vignette strength, a heat wave value and a scrolling gradient
 * for the ambient, the sun and both vignette layers. Values come from the inspector or are
 * overwritten at runtime through the two setters, and UpdateGradients advances the four gradients.
 */
using UnityEngine;

namespace Modules.Ambience
{
    /// <summary>
    /// CreateAssetMenu adds this type to the editor's Create menu so ambience assets can be made
    /// there.
    /// </summary>
    [CreateAssetMenu]
    public class AmbienceInfo : ScriptableObject
    {
        /// <summary>
        /// Neither setter touches the id; it keeps its inspector value, which defaults to a prompt
        /// text.
        /// </summary>
        public string Id => this.id;
        public Color AmbientColor => this.ambientColor;
        public ScrollingGradient AmbientGradient => this.ambientGradient;
        public Color SunColor => this.sunColor;
        public ScrollingGradient SunGradient => this.sunGradient;
        public float SunIntensity => this.sunIntensity;
        public Color FogColor => this.fogColor;
        public float FogStartDistance => this.fogStartDistance;
        public float FogEndDistance => this.fogEndDistance;
        public float FogLerpTime => this.fogLerpTime;
        public Color VignetteColorOut => this.vignetteColorOut;
        public ScrollingGradient VignetteGradientOut => this.vignetteGradientOut;
        public Color VignetteColorCenter => this.vignetteColorCenter;
        public ScrollingGradient VignetteGradientCenter => this.vignetteGradientCenter;
        public float VignetteIntensity => this.vignetteIntensity;
        public float VignetteSize => this.vignetteSize;
        public Color BackgroundColor => this.backgroundColor;

        /// <summary>
        /// Defaults to -1 and has no setter, so only the inspector changes it.
        /// </summary>
        public float HeatWaves => this.heatWaves;


        #region SeriliazedField

        [SerializeField] float fogEndDistance = 0;
        [SerializeField] float vignetteIntensity = 0;
        [SerializeField] float vignetteSize = 0;
        [SerializeField] string id = "Enter ID";
        [SerializeField] Color ambientColor = Color.white;
        /// <summary>
        /// Each gradient starts as a new object; SetInfo and SetVignetteinfo replace these with the
        /// ones passed in.
        /// </summary>
        [SerializeField] ScrollingGradient ambientGradient = new ScrollingGradient();
        [SerializeField] Color sunColor = Color.red;
        [SerializeField] ScrollingGradient sunGradient = new ScrollingGradient();
        [SerializeField] float sunIntensity = 1;
        [SerializeField] Color fogColor = Color.gray;
        [SerializeField] float fogStartDistance = 1;
        [SerializeField] float fogLerpTime = 1;
        [SerializeField] Color vignetteColorOut = Color.gray;
        [SerializeField] ScrollingGradient vignetteGradientOut = new ScrollingGradient();
        [SerializeField] Color vignetteColorCenter = Color.gray;
        [SerializeField] ScrollingGradient vignetteGradientCenter = new ScrollingGradient();
        [SerializeField] Color backgroundColor = Color.gray;

        [SerializeField] float heatWaves = -1;

        #endregion

        /// <summary>
        /// Changes only the six vignette values; ambient, sun, fog and background keep what they
        /// had.
        /// </summary>
        public void SetVignetteinfo(Color vignetteColorOut, ScrollingGradient vignetteGradientOut,
            Color vignetteColorCenter, ScrollingGradient vignetteGradientCenter, float vignetteIntensity, float vignetteSize)
        {
            this.vignetteColorOut = vignetteColorOut;
            this.vignetteGradientOut = vignetteGradientOut;
            this.vignetteColorCenter = vignetteColorCenter;
            this.vignetteGradientCenter = vignetteGradientCenter; 
            this.vignetteIntensity = vignetteIntensity;
            this.vignetteSize = vignetteSize;
        }
        
        /// <summary>
        /// Changes everything except the id, fog lerp time and heat waves, which keep their current
        /// values.
        /// </summary>
        public void SetInfo(Color ambientColor, ScrollingGradient ambientGradient, Color sunColor, ScrollingGradient sunGradient,
            float sunIntensity, Color fogColor, float fogStartDistance, float fogEndDistance, Color vignetteColorOut,
            ScrollingGradient vignetteGradientOut, Color vignetteColorCenter, ScrollingGradient vignetteGradientCenter, float vignetteIntensity,
            float vignetteSize, Color backgroundColor)
        {
            this.ambientColor = ambientColor;
            this.ambientGradient = ambientGradient;
            this.sunColor = sunColor;
            this.sunGradient = sunGradient;
            this.sunIntensity = sunIntensity;
            this.fogColor = fogColor;
            this.fogStartDistance = fogStartDistance;
            this.fogEndDistance = fogEndDistance;
            this.vignetteColorOut = vignetteColorOut;
            this.vignetteGradientOut = vignetteGradientOut;
            this.vignetteColorCenter = vignetteColorCenter;
            this.vignetteGradientCenter = vignetteGradientCenter;
            this.vignetteIntensity = vignetteIntensity;
            this.vignetteSize = vignetteSize;
            this.backgroundColor = backgroundColor;
        }

        /// <summary>
        /// Calls Update on each of the four gradients, ambient, sun, outer and centre vignette,
        /// leaving the plain colours as they are. Every gradient must be non-null, so the setters
        /// must not be given null gradients.
        /// </summary>
        public void UpdateGradients()
        {
            this.ambientGradient.Update();
            this.sunGradient.Update();
            this.vignetteGradientOut.Update();
            this.vignetteGradientCenter.Update();
        }
    }
}

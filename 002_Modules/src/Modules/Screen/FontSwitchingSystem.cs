using System.Collections;
using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using TMPro;
using UnityEngine;

namespace Modules.Screen
{
    /// <summary>
    /// Loads the fonts and materials that replace the default ones for a language, as listed in
    /// FontSwitchingConfig. Fonts are matched by the hash of their default name, materials by the
    /// hash of their default material name, as FontSwitcher computes them.
    /// </summary>
    public class FontSwitchingSystem : IFontSwitchingSystem
    {
        public class FontOverride
        {
            public TMP_FontAsset Font;
            public Material Material;
        }

        private sealed class FontEntry
        {
            public TMP_FontAsset font;
            public readonly Dictionary<int, Material> materials = new Dictionary<int, Material>();
        }

        private readonly FontSwitchingConfig config;
        private readonly IAssetBundleModule assetBundleModule;

        private Dictionary<int, FontEntry> overrides = new Dictionary<int, FontEntry>();
        private List<IRequest> requests = new List<IRequest>();

        public FontSwitchingSystem(FontSwitchingConfig config, IAssetBundleModule assetBundleModule)
        {
            this.config = config;
            this.assetBundleModule = assetBundleModule;
        }

        /// <summary>
        /// The new language's assets are all loaded before they replace the previous ones, which
        /// are then released. A language with no override brings the default fonts back.
        /// </summary>
        public IEnumerator SwitchLanguageFonts(string language)
        {
            var newOverrides = new Dictionary<int, FontEntry>();
            var newRequests = new List<IRequest>();

            foreach (FontSwitchingEntry entry in config.FontConfigs)
            {
                FontSwitchingOverride fontOverride = null;
                foreach (FontSwitchingOverride o in entry.Overrides)
                {
                    if (o.Language == language)
                    {
                        fontOverride = o;
                        break;
                    }
                }

                if (fontOverride == null)
                    continue;

                IAssetRequest<TMP_FontAsset> fontRequest = assetBundleModule.GetAsset<TMP_FontAsset>(fontOverride.FontAssetPath);
                yield return fontRequest;
                newRequests.Add(fontRequest);

                var fontEntry = new FontEntry { font = fontRequest.Asset };
                foreach (FontMaterialSwitchingOverride materialOverride in fontOverride.FontMaterials)
                {
                    IAssetRequest<Material> materialRequest = assetBundleModule.GetAsset<Material>(materialOverride.FontMaterialAssetPath);
                    yield return materialRequest;
                    newRequests.Add(materialRequest);

                    fontEntry.materials[materialOverride.FontMaterialdefaultName.GetHashCode()] = materialRequest.Asset;
                }

                newOverrides[entry.DefaultFontName.GetHashCode()] = fontEntry;
            }

            Dispose();
            overrides = newOverrides;
            requests = newRequests;
        }

        /// <summary>
        /// Null when the font has no override for the current language. The material is null when
        /// the font is replaced but its material is not.
        /// </summary>
        public FontOverride GetOverrideFont(int currentFontHash, int currentMaterialHash)
        {
            FontEntry entry;
            if (!overrides.TryGetValue(currentFontHash, out entry))
                return null;

            Material material;
            entry.materials.TryGetValue(currentMaterialHash, out material);

            return new FontOverride { Font = entry.font, Material = material };
        }

        public void Dispose()
        {
            foreach (IRequest request in requests)
                request.Unload();

            requests.Clear();
            overrides.Clear();
        }
    }
}

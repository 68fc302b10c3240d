/*
 * Serializable data that describes per-language font replacements, keyed by a default font name.
 * Each entry lists overrides by language, and each override gives a font asset path plus material
 * replacements keyed by a default material name. Every collection property wraps its serialized
 * list in a new read-only view on each access, so callers can read items but cannot add or remove
 * them.
 */
using Torrotor.Framework.AssetBundle;
using Torrotor.Framework.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TMPro;
using UnityEngine;

namespace Modules.Screen
{
    public class FontSwitchingConfig : ScriptableObject
    {
        [SerializeField] private List<FontSwitchingEntry> fontConfigs;

        /// <summary>
        /// ReadOnlyCollection throws ArgumentNullException if the wrapped list is null, and the
        /// same holds for the other two collection getters.
        /// </summary>
        public ReadOnlyCollection<FontSwitchingEntry> FontConfigs =>
            new ReadOnlyCollection<FontSwitchingEntry>(fontConfigs);
    }

    [System.Serializable]
    public class FontSwitchingEntry
    {
        [SerializeField] private string defaultFontName;
        [SerializeField] private List<FontSwitchingOverride> overrides;

        public ReadOnlyCollection<FontSwitchingOverride> Overrides =>
            new ReadOnlyCollection<FontSwitchingOverride>(overrides);

        public string DefaultFontName => defaultFontName;
    }

    [System.Serializable]
    public class FontSwitchingOverride
    {
        [SerializeField] private string language;
        [SerializeField] private AssetPath fontAssetPath;
        [SerializeField] private List<FontMaterialSwitchingOverride> fontMaterials;

        public string Language => language;
        public AssetPath FontAssetPath => fontAssetPath;
        public ReadOnlyCollection<FontMaterialSwitchingOverride> FontMaterials =>
            new ReadOnlyCollection<FontMaterialSwitchingOverride>(fontMaterials);
    }

    [System.Serializable]
    public class FontMaterialSwitchingOverride
    {
        [SerializeField] private string fontMaterialdefaultName;
        [SerializeField] private AssetPath fontMaterialAssetPath;

        public AssetPath FontMaterialAssetPath => fontMaterialAssetPath;

        public string FontMaterialdefaultName => fontMaterialdefaultName;
    }
}

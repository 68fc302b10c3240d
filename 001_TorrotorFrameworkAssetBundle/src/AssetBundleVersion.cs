using Core;

namespace Torrotor.Framework.AssetBundle
{
    /// <summary>
    /// The bundle set that goes with a game version; it is named after that version.
    /// </summary>
    public sealed class AssetBundleVersion : IAssetBundleVersion
    {
        public AssetBundleVersion(GameVersion version)
        {
            VersionName = version;
        }

        public string VersionName { get; private set; }
    }
}

namespace Torrotor.Framework.AssetBundle
{
    public interface IAssetBundleVersion
    {
        /// <summary>
        /// Name of the version manifest; its checksum file is this name followed by "_checksum".
        /// </summary>
        string VersionName { get; }
    }
}

/*
 * Configuration contract: the server and asset-bundle URLs, the environment name and the
 * asset-bundle version are settable, while the game version is read-only.
 */
using Torrotor.Framework.AssetBundle;

namespace Core.Config
{
    public interface IConfig
    {
        ServerUrl ServerUrl { set; get; }
        string Environment { set; get; }
        ServerUrl AssetBundleSource { set; get; }
        GameVersion Version { get; }
        AssetBundleVersion AssetBundleVersion { set; get; }
    }
}

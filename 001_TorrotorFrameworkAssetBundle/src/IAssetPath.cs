/*
 * Lets GetAsset take any bundle and asset pair, not only AssetPath.
 */
namespace Torrotor.Framework.AssetBundle
{
    public interface IAssetPath
    {
        string AssetBundle { get; }

        string AssetName { get; }
    }
}

using System;
using System.Collections;

namespace Torrotor.Framework.AssetBundle
{
    public interface IAssetBundleModule : IDisposable
    {
        /// <summary>
        /// Brings the local copy of the bundles up to date; yield it before any GetAsset.
        /// </summary>
        IEnumerator Initialize();

        IAssetRequest<T> GetAsset<T>(AssetPath path) where T : UnityEngine.Object;

        IAssetRequest<T> GetAsset<T>(IAssetPath path) where T : UnityEngine.Object;
    }
}

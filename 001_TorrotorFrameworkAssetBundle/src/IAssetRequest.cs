using System.Collections;

namespace Torrotor.Framework.AssetBundle
{
    /// <summary>
    /// Loads one asset. Yield it in a coroutine, or poll Complete: the load runs on its own.
    /// </summary>
    public interface IAssetRequest<T> : IRequest, IEnumerator
    {
        /// <summary>
        /// Null until Complete, when the asset is missing, and after Unload.
        /// </summary>
        T Asset { get; }

        bool Complete { get; }
    }
}

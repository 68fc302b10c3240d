using System;
using System.Collections;

namespace Torrotor.Framework.AssetBundle
{
    /// <summary>
    /// Check that every bundle of a version is on disk; yield it, then read HasVersion.
    /// </summary>
    public interface IHasVersionRequest : IEnumerator, IDownloadReport
    {
        bool Complete { get; }

        float Progress { get; }

        event Action<float> OnProgress;

        bool HasVersion { get; }
    }
}

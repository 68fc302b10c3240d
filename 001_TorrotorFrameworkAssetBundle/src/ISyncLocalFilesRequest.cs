using System;
using System.Collections;

namespace Torrotor.Framework.AssetBundle
{
    /// <summary>
    /// Mirroring of a version's bundles; yield it, then read the report.
    /// </summary>
    public interface ISyncLocalFilesRequest : IEnumerator, IDownloadReport
    {
        bool Complete { get; }

        float Progress { get; }

        /// <summary>
        /// Raised with the download progress, from 0 to 1, while the bundles download.
        /// </summary>
        event Action<float> OnProgress;
    }
}

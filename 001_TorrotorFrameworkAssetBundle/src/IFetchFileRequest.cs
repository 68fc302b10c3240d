using System.Collections;

namespace Torrotor.Framework.AssetBundle
{
    /// <summary>
    /// Download of one file; yield it, then read the report.
    /// </summary>
    public interface IFetchFileRequest : IEnumerator, IDownloadReport
    {
        bool Complete { get; }
    }
}

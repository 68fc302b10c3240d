namespace Torrotor.Framework.AssetBundle
{
    public interface IDownloadReport
    {
        bool Success { get; }

        /// <summary>
        /// One message per failure; empty on success.
        /// </summary>
        string[] Error { get; }
    }
}

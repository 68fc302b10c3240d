namespace Torrotor.Framework.AssetBundle
{
    public interface IServerUrl
    {
        /// <summary>
        /// The url of path under this one; this url is left unchanged.
        /// </summary>
        IServerUrl Combine(string path);

        string Url { get; }
    }
}

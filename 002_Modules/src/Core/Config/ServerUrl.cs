using Torrotor.Framework.AssetBundle;

namespace Core.Config
{
    /// <summary>
    /// A server or folder url ("file://" + a path, or http://); Combine appends path segments.
    /// </summary>
    public sealed class ServerUrl : IServerUrl
    {
        public ServerUrl(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }

        public IServerUrl Combine(string path)
        {
            return new ServerUrl(Url.TrimEnd('/') + "/" + path);
        }

        public override string ToString()
        {
            return Url;
        }
    }
}

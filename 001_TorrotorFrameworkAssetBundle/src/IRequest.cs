namespace Torrotor.Framework.AssetBundle
{
    public interface IRequest
    {
        /// <summary>
        /// Releases what the request holds; its result can't be read afterwards.
        /// </summary>
        void Unload();
    }
}

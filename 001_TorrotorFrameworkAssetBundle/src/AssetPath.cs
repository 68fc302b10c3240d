using System;
using UnityEngine;

namespace Torrotor.Framework.AssetBundle
{
    /// <summary>
    /// Names one asset: the bundle file under the platform folder and the asset inside it.
    /// </summary>
    [Serializable]
    public class AssetPath : IAssetPath
    {
        [SerializeField]
        private string assetBundle;
        [SerializeField]
        private string assetName;

        public string AssetBundle { get { return assetBundle; } }

        public string AssetName { get { return assetName; } }

        public override string ToString()
        {
            return assetBundle + "/" + assetName;
        }
    }
}

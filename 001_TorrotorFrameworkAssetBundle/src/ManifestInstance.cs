/*
 * Downloads the manifest bundle into memory, loads its AssetBundleManifest asset and answers
 * bundle names from it until Unload. Load must run to its end before GetAllAssetBundles lists
 * anything; until then, or after a failure, the list is empty. The bundle stays loaded between
 * Load and Unload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Torrotor.Framework.AssetBundle
{
    /// <summary>
    /// A version manifest: the bundle at url whose AssetBundleManifest lists the version's bundles.
    /// </summary>
    public sealed class ManifestInstance
    {
        private readonly string url;
        private UnityEngine.AssetBundle bundle;
        private AssetBundleManifest manifest;

        public ManifestInstance(string url)
        {
            this.url = url;
        }

        /// <summary>
        /// A manifest that can't be downloaded or read is logged and lists no bundle.
        /// </summary>
        public IEnumerator Load()
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.Send();

                if (request.isError)
                {
                    Debug.LogError("Version manifest can't be downloaded: " + url + " --> " + request.error);
                    yield break;
                }

                // The bytes are read inside the using block, before the request and its download
                // handler are disposed.
                bundle = UnityEngine.AssetBundle.LoadFromMemory(request.downloadHandler.data);
            }

            if (bundle != null)
                manifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");

            if (manifest == null)
                Debug.LogError("Version manifest can't be read: " + url);
        }

        public IEnumerable<string> GetAllAssetBundles()
        {
            return manifest != null ? manifest.GetAllAssetBundles() : new string[0];
        }

        public void Unload()
        {
            // Unload(true) also destroys the manifest loaded from the bundle, so both fields are
            // cleared and GetAllAssetBundles is empty again.
            if (bundle != null)
                bundle.Unload(true);

            bundle = null;
            manifest = null;
        }
    }
}

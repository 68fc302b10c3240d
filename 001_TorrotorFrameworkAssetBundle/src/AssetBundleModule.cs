using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Torrotor.Framework.AssetBundle
{
    /// <summary>
    /// Keeps a local copy of the bundles of one version and loads assets from it. Initialize
    /// mirrors the source's platform folder into persistentDataPath/AssetBundles/&lt;platform&gt;:
    /// versioning.ab, the version manifest (a bundle holding the AssetBundleManifest), its
    /// &lt;version&gt;_checksum file and the bundles it lists. Each bundle is loaded once and shared
    /// by the requests on it, until the last of them is unloaded.
    /// </summary>
    public sealed class AssetBundleModule : IAssetBundleModule
    {
        private const int MaxRetryAttempt = 2;

        private readonly Func<IEnumerator, Coroutine> runner;
        private readonly AssetBundleVersion version;
        private readonly PersistentAssetbundle persistentAssetbundle;
        private readonly string bundleFolder;
        private readonly Dictionary<string, LoadedBundle> bundles;

        public AssetBundleModule(Func<IEnumerator, Coroutine> runner, IServerUrl source, AssetBundleVersion version)
        {
            this.runner = runner;
            this.version = version;
            bundles = new Dictionary<string, LoadedBundle>();

            persistentAssetbundle = new PersistentAssetbundle(new CoroutineRunner(runner), source, Debug.unityLogger, Logger.LogLevel.Info);
            bundleFolder = Path.Combine(persistentAssetbundle.PersistentUrl.FullName, PlatformNameUtil.GetPlatformForAssetBundles(Application.platform));
        }

        /// <summary>
        /// Missing and corrupted bundles are downloaded again and files the manifest doesn't list
        /// are deleted. When the source can't be reached, the error is logged and the copy already
        /// on disk is kept.
        /// </summary>
        public IEnumerator Initialize()
        {
            IFetchFileRequest versioningRequest = persistentAssetbundle.FetchVersioningInfo(MaxRetryAttempt);
            yield return versioningRequest;

            IFetchFileRequest checksumRequest = persistentAssetbundle.FetchChecksumInfo(MaxRetryAttempt, version);
            yield return checksumRequest;

            if (!versioningRequest.Success || !checksumRequest.Success)
            {
                LogErrors(versioningRequest.Error);
                LogErrors(checksumRequest.Error);
                yield break;
            }

            ISyncLocalFilesRequest syncRequest = persistentAssetbundle.SyncLocalFiles(version, MaxRetryAttempt, true);
            yield return syncRequest;

            LogErrors(syncRequest.Error);
        }

        private static void LogErrors(string[] errors)
        {
            foreach (string error in errors)
            {
                Debug.LogError(error);
            }
        }

        public IAssetRequest<T> GetAsset<T>(AssetPath path) where T : UnityEngine.Object
        {
            return GetAsset<T>((IAssetPath)path);
        }

        /// <summary>
        /// A missing bundle or asset is logged as an error and the request completes with a null
        /// Asset.
        /// </summary>
        public IAssetRequest<T> GetAsset<T>(IAssetPath path) where T : UnityEngine.Object
        {
            LoadedBundle bundle;
            if (!bundles.TryGetValue(path.AssetBundle, out bundle))
            {
                bundle = new LoadedBundle(path.AssetBundle, UnityEngine.AssetBundle.LoadFromFileAsync(Path.Combine(bundleFolder, path.AssetBundle)));
                bundles.Add(path.AssetBundle, bundle);
            }
            bundle.Users++;

            AssetRequest<T> request = new AssetRequest<T>(this, bundle, path);
            runner(request.Load());
            return request;
        }

        private void Release(LoadedBundle bundle)
        {
            bundle.Users--;
            if (bundle.Users > 0)
                return;

            bundles.Remove(bundle.Name);
            if (bundle.Bundle != null)
                bundle.Bundle.Unload(false);
        }

        public void Dispose()
        {
            foreach (LoadedBundle bundle in bundles.Values)
            {
                if (bundle.Bundle != null)
                    bundle.Bundle.Unload(true);
            }

            bundles.Clear();
        }

        private sealed class LoadedBundle
        {
            public LoadedBundle(string name, AssetBundleCreateRequest operation)
            {
                Name = name;
                Operation = operation;
            }

            public string Name { get; private set; }

            public AssetBundleCreateRequest Operation { get; private set; }

            public UnityEngine.AssetBundle Bundle
            {
                get { return Operation.isDone ? Operation.assetBundle : null; }
            }

            public int Users { get; set; }
        }

        private sealed class AssetRequest<T> : IAssetRequest<T> where T : UnityEngine.Object
        {
            private readonly AssetBundleModule module;
            private readonly LoadedBundle bundle;
            private readonly IAssetPath path;
            private bool unloaded;

            public AssetRequest(AssetBundleModule module, LoadedBundle bundle, IAssetPath path)
            {
                this.module = module;
                this.bundle = bundle;
                this.path = path;
            }

            public IEnumerator Load()
            {
                yield return bundle.Operation;

                if (unloaded)
                    yield break;

                if (bundle.Bundle == null)
                {
                    Debug.LogError("Asset bundle not found: " + path.AssetBundle + " (asset " + path.AssetName + ")");
                    Complete = true;
                    yield break;
                }

                AssetBundleRequest assetRequest = bundle.Bundle.LoadAssetAsync<T>(path.AssetName);
                yield return assetRequest;

                if (unloaded)
                    yield break;

                Asset = assetRequest.asset as T;
                if (Asset == null)
                    Debug.LogError("Asset not found: " + path.AssetName + " in bundle " + path.AssetBundle);

                Complete = true;
            }

            public T Asset { get; private set; }

            public bool Complete { get; private set; }

            /// <summary>
            /// The asset is dropped and the bundle unloaded once no request uses it; a second call
            /// does nothing.
            /// </summary>
            public void Unload()
            {
                if (unloaded)
                    return;

                unloaded = true;
                Asset = null;
                module.Release(bundle);
            }

            public bool MoveNext()
            {
                return !Complete && !unloaded;
            }

            public void Reset()
            {
            }

            public object Current
            {
                get { return null; }
            }
        }
    }
}

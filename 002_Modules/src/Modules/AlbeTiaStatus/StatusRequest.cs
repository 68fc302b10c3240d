/*
 * Loads the status prefab named by an asset path and exposes it as a coroutine step, so a caller
 * can yield on it. The first MoveNext starts the asset request, and MoveNext keeps returning true
 * while that request is still loading. It then reads StatusData from the loaded prefab and sets
 * Complete. After that, CreateStatusObject can create the live instance, and Dispose unloads the
 * asset.
 */
using Torrotor.Framework.AssetBundle;
using Core.Interface;
using UnityEngine;

namespace Modules.AlbeTiaStatus {
    public class StatusRequest : IStatusRequest {
        public StatusData statusData { get; private set; }
        public BaseStatus status { get; private set; }
        public bool Complete { get; private set; }

        private AssetPath path;
        private Transform container;

        /// <summary>
        /// Created lazily by the first MoveNext and kept afterwards, so CreateStatusObject and
        /// Dispose reuse the same loaded asset.
        /// </summary>
        private IAssetRequest<GameObject> request;

        public StatusRequest(AssetPath path, Transform container) {
            this.container = container;
            this.path = path;
        }

        public object Current { get { return null; } }

        public bool MoveNext() {
            if(Complete) {
                return false;
            }

            //load
            if(request == null) {
                request = GameEngine.AssetBundleModule.GetAsset<GameObject>(path);
            }

            if(request.MoveNext()) {
                return true;
            }

            //row load is done.
            statusData = request.Asset.GetComponent<StatusData>();
            Complete = true;

            return false;
        }

        public void CreateStatusObject() {
            if(!Complete) {
                return;
            }

            // The clone is placed under the given container, and statusData is re-read from it so
            // that it points at the instance rather than at the prefab read in MoveNext.
            GameObject spawned = GameObject.Instantiate(request.Asset);
            spawned.transform.SetParent(container);

            statusData = spawned.GetComponent<StatusData>();
            status = spawned.GetComponent<BaseStatus>();
        }

        public void Reset() { }

        public void Dispose() {
            request.Unload();
        }
    }
}

/*
 * Loads an encounter prefab step by step as an enumerator a coroutine can drive. Each MoveNext
 * advances an asset request from the asset bundle module. Once that request finishes, it takes the
 * IEncounter component from the loaded GameObject and initializes it with the constructor's entity
 * and the request. It then marks itself complete.
 */
using System.Collections;
using Torrotor.Framework.AssetBundle;
using Core.Interface;
using UnityEngine;
namespace Modules.Encounter
{
    public class EncounterRequest : IEncounterRequest, IEnumerator
    {
        private AssetPath path;
        private IAssetRequest<GameObject> request = null;
        private IEntity fakeEntity;

        public EncounterRequest(AssetPath path, IEntity fakeEntity)
        {
            this.path = path;
            this.fakeEntity = fakeEntity;
        }

        public IEncounter encounter { get; private set; }

        public bool Complete { get; private set; }
        /// <summary>
        /// Stays null, so a Unity coroutine driving this just waits one frame per step.
        /// </summary>
        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            // After completion, later calls stop at once without touching the request again.
            if (Complete)
                return false;

            // Created lazily, so constructing the object does not start loading.
            if (this.request == null)
            {
                request = GameEngine.AssetBundleModule.GetAsset<GameObject>(this.path);
            }

            // Keeps yielding while the underlying asset request is still in progress.
            if (request.MoveNext())
                return true;

            GameObject asset = this.request.Asset;
            encounter = asset.GetComponent<IEncounter>();
            ((BaseEncounter)encounter).Init(this.fakeEntity, this.request);

            Complete = true;

            return false;
        }

        public void Reset()
        {
        }
    }
}

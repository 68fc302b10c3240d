using Core.DataTypes;
using Core.Interface;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Modules.Vfx
{
    /// <summary>
    /// An effect handed out by VfxModule.SpawnVfx: an object placed at once, whose content (the
    /// effect's prefab, from its pool or loaded for it) arrives when ready. OnVfxDone is raised
    /// when its duration ends or it is disposed; the content then goes back to its pool.
    /// </summary>
    public class VfxObject : MonoBehaviour
    {
        public delegate void OnVfxDoneEvent();

        public event OnVfxDoneEvent OnVfxDone;

        private VfxModule module;
        private GameObject content;
        private IAssetRequest<GameObject> contentRequest;

        internal GenericId Id { get; private set; }

        internal VfxData Data { get; private set; }

        /// <summary>
        /// Set once Dispose was called or the duration ended.
        /// </summary>
        internal bool IsDisposed { get; private set; }

        internal bool IsReleased { get; private set; }

        internal void Init(VfxModule module, GenericId id, VfxData data)
        {
            this.module = module;
            Id = id;
            Data = data;
        }

        /// <summary>
        /// contentRequest is null for a content taken from the pool.
        /// </summary>
        internal void SetContent(GameObject content, IAssetRequest<GameObject> contentRequest)
        {
            this.content = content;
            this.contentRequest = contentRequest;

            content.transform.localPosition = Vector3.zero;
            content.transform.localRotation = Quaternion.identity;
        }

        public void ClearOnVfxDoneDelegate()
        {
            OnVfxDone = null;
        }

        /// <summary>
        /// Without instant, an effect with a fade out duration lets its content die out first.
        /// A second call does nothing.
        /// </summary>
        public void Dispose(bool instant = false)
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            module.Release(this, instant);
        }

        /// <summary>
        /// Raises OnVfxDone, hands the content back and destroys this object.
        /// </summary>
        internal void Release()
        {
            if (IsReleased)
            {
                return;
            }

            IsDisposed = true;
            IsReleased = true;

            if (OnVfxDone != null)
            {
                OnVfxDone();
            }

            if (content != null)
            {
                if (contentRequest == null)
                {
                    GameEngine.Module<IPoolModule>().Pool(Id, content);
                }
                else
                {
                    Destroy(content);
                }
            }

            content = null;
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            IsReleased = true;

            if (contentRequest != null)
            {
                contentRequest.Unload();
                contentRequest = null;
            }
        }
    }
}

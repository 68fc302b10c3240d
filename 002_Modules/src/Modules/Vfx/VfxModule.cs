using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Modules.Vfx
{
    using Core.Interface;
    using Core.DataTypes;

    /// <summary>
    /// Spawns the effects of its database. An effect whose pool is prepared takes its content from
    /// the pool module; without one, AutoPool prepares a pool first, else the prefab is loaded for
    /// that effect alone. Loading and lifetimes run on the engine's coroutine runner, so an effect
    /// that is deactivated keeps going.
    /// </summary>
    internal class VfxModule : BaseModule, IVfxModule
    {
        private VfxModuleConfig config;

        private IAssetRequest<VfxModuleConfig> configRequest;

        private IAssetRequest<VfxDatabase> databaseRequest;

        private Dictionary<GenericId, VfxData> vfxs = new Dictionary<GenericId, VfxData>();

        /// <summary>
        /// Ids whose pool is being prepared or ready, and those that are ready.
        /// </summary>
        private HashSet<GenericId> preparingPools = new HashSet<GenericId>();
        private HashSet<GenericId> readyPools = new HashSet<GenericId>();

        private IPoolModule poolModule;

        public VfxModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
        {
        }

        public bool AutoPool { get; set; }

        protected override IEnumerator Initialize_Internal()
        {
            configRequest = AssetBundleModule.GetAsset<VfxModuleConfig>(moduleConfigPath);
            AddManagedRequest(configRequest);

            yield return configRequest;

            config = configRequest.Asset;
            AutoPool = config.AutoPool;

            databaseRequest = AssetBundleModule.GetAsset<VfxDatabase>(config.VfxDatabase);
            AddManagedRequest(databaseRequest);

            yield return databaseRequest;

            // Duplicate ids make ToDictionary throw, and initialization then stops.
            vfxs = databaseRequest.Asset.Vfxdatas.ToDictionary(e => new GenericId(e.Id), e => e);

            poolModule = GameEngine.Module<IPoolModule>();
        }

        /// <summary>
        /// Adds quantity instances to the id's pool; effects of that id spawned meanwhile wait
        /// for it.
        /// </summary>
        public Coroutine PrepareVfxPool(GenericId vfxId, int quantity)
        {
            preparingPools.Add(vfxId);
            return StartCoroutine(PrepareVfxPool_Internal(vfxId, quantity));
        }

        private IEnumerator PrepareVfxPool_Internal(GenericId vfxId, int quantity)
        {
            yield return poolModule.AddToPool(vfxs[vfxId].Prefab, quantity, vfxId);

            readyPools.Add(vfxId);
        }

        /// <summary>
        /// The effect is placed on the child of that name, or on parent itself when it has none.
        /// </summary>
        public VfxObject SpawnVfx(Transform parent, string childName, GenericId vfxId, VfxArguments args = null, Action<VfxObject> onVfxReady = null)
        {
            var child = parent.Find(childName);
            return SpawnVfx(child != null ? child : parent, vfxId, args, onVfxReady);
        }

        public VfxObject SpawnVfx(Transform parent, GenericId vfxId, VfxArguments args = null, Action<VfxObject> onVfxReady = null)
        {
            args = args ?? new VfxArguments();
            var vfx = CreateVfx(vfxId);

            if (vfx != null)
            {
                var transform = vfx.transform;
                transform.SetParent(parent, false);
                transform.localPosition = args.positionOffset;
                transform.localEulerAngles = args.rotationOffset;
                transform.localScale = args.scale;

                if (args.setParentNull)
                {
                    transform.SetParent(null, true);
                }

                StartCoroutine(Spawn_Internal(vfx, args, onVfxReady));
            }

            return vfx;
        }

        public VfxObject SpawnVfx(Vector3 position, GenericId vfxId, VfxArguments args = null, Action<VfxObject> onVfxReady = null)
        {
            args = args ?? new VfxArguments();
            var vfx = CreateVfx(vfxId);

            if (vfx != null)
            {
                var transform = vfx.transform;
                transform.position = position + args.positionOffset;
                transform.eulerAngles = args.rotationOffset;
                transform.localScale = args.scale;

                StartCoroutine(Spawn_Internal(vfx, args, onVfxReady));
            }

            return vfx;
        }

        /// <summary>
        /// Returns null, with a warning, for an id that is not in the database.
        /// </summary>
        private VfxObject CreateVfx(GenericId vfxId)
        {
            VfxData data;
            if (!vfxs.TryGetValue(vfxId, out data))
            {
                Debug.LogWarning(string.Format("VfxModule.SpawnVfx: no vfx with id {0}.", vfxId));
                return null;
            }

            var vfx = new GameObject(vfxId.ToString()).AddComponent<VfxObject>();
            vfx.Init(this, vfxId, data);

            return vfx;
        }

        private IEnumerator Spawn_Internal(VfxObject vfx, VfxArguments args, Action<VfxObject> onVfxReady)
        {
            var id = vfx.Id;
            var data = vfx.Data;

            if (AutoPool && !preparingPools.Contains(id))
            {
                PrepareVfxPool(id, config.AutoPoolSize);
            }

            while (preparingPools.Contains(id) && !readyPools.Contains(id))
            {
                yield return null;
            }

            if (vfx == null || vfx.IsDisposed)
            {
                yield break;
            }

            if (readyPools.Contains(id))
            {
                vfx.SetContent(poolModule.UnPool(id, vfx.transform), null);
            }
            else
            {
                var request = AssetBundleModule.GetAsset<GameObject>(data.Prefab);

                yield return request;

                if (vfx == null || vfx.IsDisposed)
                {
                    request.Unload();
                    yield break;
                }

                vfx.SetContent(UnityEngine.Object.Instantiate(request.Asset, vfx.transform, false), request);
            }

            if (onVfxReady != null)
            {
                onVfxReady(vfx);
            }

            // Zero or less: the effect lives until it is disposed.
            float lifetime = args.duration > 0f ? args.duration : (args.playOnce ? data.Duration : 0f);

            if (lifetime <= 0f)
            {
                yield break;
            }

            yield return new WaitForSeconds(lifetime);

            if (vfx != null && !vfx.IsDisposed)
            {
                vfx.Dispose(true);
            }
        }

        internal void Release(VfxObject vfx, bool instant)
        {
            if (instant || vfx.Data.FadeOutDuration <= 0f)
            {
                vfx.Release();
                return;
            }

            StartCoroutine(Release_Internal(vfx));
        }

        private IEnumerator Release_Internal(VfxObject vfx)
        {
            yield return new WaitForSeconds(vfx.Data.FadeOutDuration);

            if (vfx != null)
            {
                vfx.Release();
            }
        }
    }
}

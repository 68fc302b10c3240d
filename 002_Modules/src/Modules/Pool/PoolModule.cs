/*
 * Keeps reusable GameObject instances grouped by id under one root, so they are handed out and
 * returned rather than created and destroyed. AddToPool loads an asset and fills a group with
 * inactive copies. UnPool detaches and activates a group's first child, and Pool, also reached
 * through PooledObject.ReturnToPool, puts an object back. A group's children are its available
 * objects, so childCount is how many are ready. UnPool, Pool and RemovePool index the group
 * dictionary directly and throw KeyNotFoundException for an id that AddToPool never registered.
 */
using System.Collections;
using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.Pool
{
    internal class PoolModule : BaseModule, IPoolModule
    {
        private const string MainParentName = "PoolModule";
        private const string AssertPoolGroupExist = "PoolModule.GroupExist: group {0} does not exist.";
        private const string AssertAssetLoaded = "PoolModule.UnPool: pool is empty and asset {0} is not loaded.";
        private const string AssertSameAsset = "PoolModule.GetGroupParent: already contains a group with id = {0} but pooled asset is different.\nCurrent = {1} {2}\nNew = {3} {4}";

        /// <summary>
        /// Root of every group. Initialize_Internal parks it far from the origin and keeps it
        /// across scene loads.
        /// </summary>
        private Transform poolMainParent;
        private Dictionary<GenericId, PoolGroupInfo> poolGroup = new Dictionary<GenericId, PoolGroupInfo>();

        public PoolModule() : base(null)
        {
        }

        protected override IEnumerator Initialize_Internal()
        {
            poolMainParent = new GameObject(MainParentName).transform;
            poolMainParent.position = new Vector3(-3000, -3000, -3000);

            Object.DontDestroyOnLoad(poolMainParent);

            yield return null;
        }

        /// <summary>
        /// Returns the Coroutine so callers can yield on it until the whole group is filled.
        /// </summary>
        public Coroutine AddToPool(AssetPath asset, int quantity, GenericId id)
        {
            return CoroutineRunner.Invoke(AddToPool_Internal(new AddToPoolInfo()
            {
                asset = asset,
                id = id,
                quantity = quantity
            }));
        }

        private IEnumerator AddToPool_Internal(AddToPoolInfo config)
        {
            // An id that is already known reuses its group, so repeated calls add more copies to
            // the same group.
            var groupParent = GetGroupParent(config);

            if (groupParent == null)
            {
                yield break;
            }

            // The group keeps this request, because later empty-pool instantiation reads its Asset
            // and RemovePool and Dispose unload through it.
            groupParent.assetRequest = AssetBundleModule.GetAsset<GameObject>(config.asset);
            yield return groupParent.assetRequest;

            for (var i = 0; i < config.quantity; i++)
            {
                // Spawned under the group with worldPositionStays false, so each copy sits at the
                // group's origin.
                var go = GameObject.Instantiate(groupParent.assetRequest.Asset, groupParent.groupParent, false);

                var poolable = go.GetComponent<PooledObject>();

                if (poolable != null)
                {
                    // Stamping the id lets the object return itself to the right group later.
                    poolable.poolId = config.id;
                }

                go.SetActive(false);

                // One instance is created per frame, so a quantity of 10 takes 10 frames to
                // finish.
                yield return null;
            }
        }

        private PoolGroupInfo GetGroupParent(AddToPoolInfo addInfo)
        {
            var id = addInfo.id;

            if (poolGroup.ContainsKey(addInfo.id))
            {
                return poolGroup[id];
            }

            return CreateNewGroup(addInfo);
        }

        private PoolGroupInfo CreateNewGroup(AddToPoolInfo addInfo)
        {
            var id = addInfo.id;

            var groupParent = new GameObject(id.ToString()).transform;

            groupParent.parent = poolMainParent;
            groupParent.localPosition = Vector3.zero;

            var groupInfo = new PoolGroupInfo()
            {
                groupParent = groupParent,
                asset = addInfo.asset
            };

            poolGroup.Add(id, groupInfo);
            return groupInfo;
        }
        
        public GameObject UnPool(GenericId id, Transform parent, bool createNewIfEmpty = true) {
            
            if(CheckIfPoolEmpty(id, createNewIfEmpty)) {
                return null;
            }

            return UnPool_Internal(id, parent);
        }

        public GameObject UnPool(GenericId id, Vector3 position, bool createNewIfEmpty = true)
        {
            if(CheckIfPoolEmpty(id, createNewIfEmpty)) {
                return null;
            }

            return UnPool_Internal(id, position);
        }

        /// <summary>
        /// Returns true only when the group is empty and creation is not allowed. An empty group
        /// with creation allowed first gets one new copy from the stored asset request, so
        /// UnPool_Internal still finds a child.
        /// </summary>
        private bool CheckIfPoolEmpty(GenericId id, bool createNewIfEmpty) {
            if (poolGroup[id].groupParent.childCount == 0)
            {
                if(!createNewIfEmpty) {
                    return true;
                }

                var go = Object.Instantiate(poolGroup[id].assetRequest.Asset, poolGroup[id].groupParent, false);

                var poolable = go.GetComponent<PooledObject>();
                if (poolable != null)
                {
                    poolable.poolId = id;
                }
            }

            return false;
        }

        private GameObject UnPool_Internal(GenericId id, Transform parent) {
            // Places the object at the parent's world position first. SetParent keeps world
            // position by default, so the object lands on the parent.
            var instance = UnPool_Internal(id, parent.position);
            instance.transform.SetParent(parent);

            return instance;
        }

        private GameObject UnPool_Internal(GenericId id, Vector3 position)
        {            
            // Child 0 is taken, so objects come out in the order they sit under the group.
            var go = poolGroup[id].groupParent.GetChild(0);
            
            go.position = position;
            // Detaching removes the object from the group's children, which is what marks it as no
            // longer available.
            go.SetParent(null);

            var _go = go.gameObject;
            _go.SetActive(true);

            var v = _go.GetComponent<PooledObject>();
            if (v != null)
            {
                v.OnUnPool();
            }

            return go.gameObject;
        }

        public void Pool(GenericId id, GameObject objectToPool)
        {
            var po = objectToPool.GetComponent<PooledObject>();
            if (po != null)
            {
                // OnPool runs while the object is still active, before it is hidden and moved back
                // under the group.
                po.OnPool();
            }

            objectToPool.gameObject.SetActive(false);
            var trans = objectToPool.transform;
            trans.SetParent(poolGroup[id].groupParent);
            trans.localPosition = Vector3.zero;
        }

        public void RemovePool(GenericId id, bool unloadAsset)
        {
            var childCount = poolGroup[id].groupParent.childCount;
            // Destroys only the objects currently in the group. Objects handed out by UnPool are
            // detached from it and are left alone.
            for (int i = childCount - 1; i >= 0; i--)
            {
                Object.Destroy(poolGroup[id].groupParent.GetChild(i).gameObject);
            }

            if (unloadAsset)
            {
                poolGroup[id].assetRequest.Unload();
            }

            Object.Destroy(poolGroup[id].groupParent.gameObject);
            poolGroup.Remove(id);
        }

        public bool PoolGroupExist(GenericId id)
        {
            return poolGroup.ContainsKey(id);
        }

        public override void Dispose()
        {
            foreach (var group in poolGroup)
            {
                group.Value.assetRequest.Unload();
                group.Value.assetRequest = null;
            }

            // Destroying the root also destroys every group transform and pooled instance beneath
            // it.
            Object.Destroy(poolMainParent.gameObject);
            poolGroup.Clear();
            poolGroup = null;

            base.Dispose();
        }

        private class AddToPoolInfo
        {
            public GenericId id;
            public AssetPath asset;
            public int quantity;
        }

        /// <summary>
        /// Per-group state: the transform holding the available instances, and the asset request
        /// used to create and unload them.
        /// </summary>
        private class PoolGroupInfo
        {
            public Transform groupParent;
            public AssetPath asset;
            public IAssetRequest<GameObject> assetRequest;
        }
    }
}

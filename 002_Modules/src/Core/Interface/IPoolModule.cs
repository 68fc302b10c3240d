/*
 * Object pool keyed by GenericId: load an asset into a pool, take instances out under a parent or
 * at a position, return them, and remove pools.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using UnityEngine;

namespace Core.Interface
{
    internal interface IPoolModule : IBaseModule, System.IDisposable
    {
         UnityEngine.Coroutine AddToPool(AssetPath asset, int quantity, GenericId id);
         /// <summary>
         /// createNewIfEmpty defaults to true.
         /// </summary>
         GameObject UnPool(GenericId id, Transform parent, bool createNewIfEmpty = true);
         GameObject UnPool(GenericId id, Vector3 position, bool createNewIfEmpty = true);
         void Pool(GenericId id, GameObject objectToPool);
         void RemovePool(GenericId id, bool unloadAsset);
         bool PoolGroupExist(GenericId id);
    }
}

/*
 * Base component for pooled objects. PoolModule stamps poolId on creation and calls OnPool and
 * OnUnPool, and ReturnToPool sends the object back to that group.
 */
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.Pool
{
    public class PooledObject : MonoBehaviour
    {
        public GenericId poolId { get; set; }

        public virtual void OnPool()
        {
        }

        public virtual void OnUnPool()
        {
        }

        public void ReturnToPool()
        {
            GameEngine.Module<IPoolModule>().Pool(poolId, gameObject);
        }
    }
}

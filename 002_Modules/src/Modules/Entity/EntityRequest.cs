/*
 * Enumerator-style request that loads an entity prefab through the asset bundle module,
 * instantiates it under a container and exposes the resulting BaseEntity once Complete is set.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Entity
{
    public class EntityRequest : IEntityRequest
    {
        private AssetPath path;
        private IAssetRequest<GameObject> request;
        private Transform container;

        public IEntity entity{ get; private set; }
        public bool Complete{ get; private set; }

        public object Current{  get{ return null; } } 
        
        public EntityRequest(AssetPath path, Transform container) 
        {
            this.path = path;
            this.container = container;
        }

        /// <summary>
        /// Each call advances the asset load, starting it lazily on the first call, and true means
        /// still loading. When loading ends, the prefab is instantiated once, Complete blocks any
        /// repeat, and the asset request is passed to the entity. The prefab needs a BaseEntity
        /// component.
        /// </summary>
        public bool MoveNext()
        {
            if(Complete)
            {
                return false;
            }
            if(request == null)
            {
                request = GameEngine.AssetBundleModule.GetAsset<GameObject>(path);
            }
            if(request.MoveNext())
            {
                return true; 
            }

            // once succesfull load asset, instantiate it
            GameObject eInstance = GameObject.Instantiate(request.Asset);
            eInstance.transform.SetParent(container);
            entity = eInstance.GetComponent<BaseEntity>();
            entity.KeepAssetRequestReference(request);
            Complete = true;
            return false;
        }

        public void Reset(){}
    }
}

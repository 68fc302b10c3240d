using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Modules.Camera
{
    /// <summary>
    /// The camera rig prefab that CameraModule creates, the plane it moves on, and the shakes it
    /// can play by id.
    /// </summary>
    public class CameraModuleConfig : ScriptableObject
    {
        [SerializeField]
        private AssetPath cameraPrefab;

        [SerializeField]
        private CameraPlaneConfig planeConfig;

        [SerializeField]
        private List<CameraShakeContext> shakes;

        public AssetPath CameraPrefab
        {
            get { return cameraPrefab; }
        }

        public CameraPlaneConfig PlaneConfig
        {
            get { return planeConfig; }
        }

        public List<CameraShakeContext> Shakes
        {
            get { return shakes; }
        }
    }
}

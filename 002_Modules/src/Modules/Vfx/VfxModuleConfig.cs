using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Modules.Vfx
{
    /// <summary>
    /// Points to the vfx database that VfxModule loads, and says whether an effect spawned
    /// without a prepared pool gets one of autoPoolSize.
    /// </summary>
    public class VfxModuleConfig : ScriptableObject
    {
        [SerializeField]
        private AssetPath vfxDatabase;

        [SerializeField]
        private bool autoPool = true;

        [SerializeField]
        private int autoPoolSize = 1;

        public AssetPath VfxDatabase
        {
            get { return vfxDatabase; }
        }

        public bool AutoPool
        {
            get { return autoPool; }
        }

        public int AutoPoolSize
        {
            get { return autoPoolSize; }
        }
    }
}

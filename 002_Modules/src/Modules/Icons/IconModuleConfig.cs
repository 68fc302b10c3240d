/*
 * Icon module settings asset whose only value is the asset path of the IconDatabase that
 * IconModule loads.
 */
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Modules.Icons
{
    public class IconModuleConfig : ScriptableObject
    {
        [SerializeField]
        private AssetPath iconDatabase;

        public AssetPath IconDatabase
        {
            get { return iconDatabase; }
        }
    }
}

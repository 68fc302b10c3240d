using System.Collections.Generic;
using UnityEngine;

namespace Modules.Vfx
{
    /// <summary>
    /// List of effects by id. Ids must be unique, because VfxModule builds a dictionary from them.
    /// </summary>
    public class VfxDatabase : ScriptableObject, IVfxDatabase
    {
        [SerializeField]
        private List<VfxData> vfxdatas;

        public List<VfxData> Vfxdatas
        {
            get { return vfxdatas; }
        }
    }
}

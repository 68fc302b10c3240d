/*
 * Asset holding the array of IconEntry records that IconModule turns into its lookup table.
 */
using UnityEngine;

namespace Modules.Icons
{
    public class IconDatabase : ScriptableObject
    {
        [SerializeField]
        private IconEntry[] icons;

        public IconEntry[] Icons
        {
            get { return icons; }
        }
    }
}

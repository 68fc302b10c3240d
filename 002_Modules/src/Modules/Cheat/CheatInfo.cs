/*
 * Display name and category name of one cheat, both set by the constructor.
 */
using UnityEngine;

namespace Modules.Cheat
{
    public class CheatInfo
    {
        public string name;
        public string category;

        public CheatInfo(string cheatName, string category)
        {
            name = cheatName;
            this.category = category;
        }
    }
}

/*
 * Named group of cheats; the id is fixed at construction, while the cheat list stays public and
 * can be changed freely.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Cheat
{
    public class CheatCategory
    {
        string id;
        public List<CheatInfo> cheats = new List<CheatInfo>();

        public string Id { get { return id; } }

        public CheatCategory(string id)
        {
            this.id = id;
        }
    }
}

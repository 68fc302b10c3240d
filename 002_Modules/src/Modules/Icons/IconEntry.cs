/*
 * Serializable pairing of a string id with an icon's asset path. IconModule wraps each id in an
 * IconId as a dictionary key and loads the path as a Sprite.
 */
using System;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Modules.Icons
{
    [Serializable]
    public class IconEntry
    {
        [SerializeField]
        private string id;

        [SerializeField]
        private AssetPath iconPath;

        public IconEntry(string id, AssetPath iconPath)
        {
            this.id = id;
            this.iconPath = iconPath;
        }

        public string Id
        {
            get { return id; }
        }

        public AssetPath IconPath
        {
            get { return iconPath; }
        }
    }
}

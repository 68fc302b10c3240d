/*
 * Holds a file name and its hash string, readable only through getters. The private fields carry
 * SerializeField so Unity serialization, including JsonUtility, can fill them.
 */
using System;
using UnityEngine;

namespace Torrotor.Framework.AssetBundle
{
    [Serializable]
    public struct FileIntegrityEntry
    {
        [SerializeField]
        private string fileName;
        [SerializeField]
        private string hash;

        public FileIntegrityEntry(string fileName, string hash)
        {
            this.fileName = fileName;
            this.hash = hash;
        }

        public string FileName { get { return fileName; } }

        public string Hash { get { return hash; } }

    }
}

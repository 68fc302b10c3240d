using System;
using UnityEngine;

namespace Torrotor.Framework.AssetBundle
{
    /// <summary>
    /// Content of a version's checksum file, read with JsonUtility:
    /// {"database": [{"fileName": "&lt;bundle&gt;", "hash": "&lt;MD5 of the file, hex&gt;"}, ...]}.
    /// </summary>
    [Serializable]
    public class FileIntegrityDB
    {
        [SerializeField]
        private FileIntegrityEntry[] database = new FileIntegrityEntry[0];

        public FileIntegrityEntry[] Database { get { return database; } }
    }
}

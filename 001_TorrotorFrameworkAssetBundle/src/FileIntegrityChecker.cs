using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Torrotor.Framework.AssetBundle
{
    /// <summary>
    /// Compares files with the MD5 hashes of a checksum file. The checksum file is read at
    /// construction, so it may be deleted afterwards; it must exist then.
    /// </summary>
    public sealed class FileIntegrityChecker : IDisposable
    {
        private Dictionary<string, string> hashByFileName;

        public FileIntegrityChecker(FileInfo checksumFile)
        {
            FileIntegrityDB db = JsonUtility.FromJson<FileIntegrityDB>(File.ReadAllText(checksumFile.FullName));

            hashByFileName = new Dictionary<string, string>();
            foreach (FileIntegrityEntry entry in db.Database)
            {
                hashByFileName[entry.FileName] = entry.Hash;
            }
        }

        /// <summary>
        /// True when file's hash matches the one listed for assetBundleName; false for a bundle the
        /// checksum file doesn't list.
        /// </summary>
        public bool Check(FileInfo file, string assetBundleName)
        {
            string expected;
            if (!hashByFileName.TryGetValue(assetBundleName, out expected))
                return false;

            string actual;
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = file.OpenRead())
            {
                actual = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }

            return string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase);
        }

        public void Dispose()
        {
            hashByFileName = null;
        }
    }
}

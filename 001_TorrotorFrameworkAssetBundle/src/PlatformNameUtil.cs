using UnityEngine;

namespace Torrotor.Framework.AssetBundle
{
    public static class PlatformNameUtil
    {
        /// <summary>
        /// The folder, under the bundle source and under the local copy, that holds the bundles
        /// built for platform. Editors use their player's bundles.
        /// </summary>
        public static string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return "StandaloneWindows64";
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    return "StandaloneOSX";
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor:
                    return "StandaloneLinux64";
                default:
                    return platform.ToString();
            }
        }
    }
}

using System;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Modules.Vfx
{
    /// <summary>
    /// One effect of the vfx database: its prefab, how long it plays once, and how long it takes
    /// to die out when disposed without instant.
    /// </summary>
    [Serializable]
    public class VfxData
    {
        [SerializeField]
        private string id;

        [SerializeField]
        private AssetPath prefab;

        [SerializeField]
        private float duration;

        [SerializeField]
        private float fadeOutDuration;

        public string Id
        {
            get { return id; }
        }

        public AssetPath Prefab
        {
            get { return prefab; }
        }

        public float Duration
        {
            get { return duration; }
        }

        public float FadeOutDuration
        {
            get { return fadeOutDuration; }
        }
    }
}

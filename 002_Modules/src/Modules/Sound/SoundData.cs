using System;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Modules.Sound
{
    /// <summary>
    /// One entry of the sound config: the clip played for an id, its group and the bank that
    /// preloads it. A sound without a bank loads its clip when it is played.
    /// </summary>
    [Serializable]
    public class SoundData
    {
        [SerializeField]
        private string id;

        [SerializeField]
        private ESoundType type = ESoundType.Sfx;

        [SerializeField]
        private AssetPath clip;

        [SerializeField]
        private string bank;

        [SerializeField]
        private float volume = 1f;

        [SerializeField]
        private bool loop;

        public string Id
        {
            get { return id; }
        }

        public ESoundType Type
        {
            get { return type; }
        }

        public AssetPath Clip
        {
            get { return clip; }
        }

        public string Bank
        {
            get { return bank; }
        }

        public float Volume
        {
            get { return volume; }
        }

        public bool Loop
        {
            get { return loop; }
        }
    }
}

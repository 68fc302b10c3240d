using UnityEngine;

namespace Modules.Sound
{
    /// <summary>
    /// Every sound the game can play, by id. Ids must be unique, because SoundModule builds a
    /// dictionary from them.
    /// </summary>
    public class SoundModuleConfig : ScriptableObject
    {
        [SerializeField]
        private SoundData[] sounds;

        public SoundData[] Sounds
        {
            get { return sounds; }
        }
    }
}

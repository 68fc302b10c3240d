/*
 * Serialized asset holding the ambience presets and the blend duration, 1 second unless set, which
 * AmbienceModule reads when it initializes.
 */
using UnityEngine;

#pragma warning disable 618

// ReSharper disable once CheckNamespace
namespace Modules.Ambience
{
    // ReSharper disable once InconsistentNaming
    public sealed class AmbienceModuleConfig : ScriptableObject
    {
        [SerializeField] private AmbienceInfo[] ambiences;
        [SerializeField] private float interpolationTime = 1f;

        public float InterpolationTime
        {
            get { return interpolationTime; }
        }

        public AmbienceInfo[] Ambiences
        {
            get { return ambiences; }
        }

        public AmbienceInfo GetAmbience(string id)
        {
            // Linear search that returns the first preset with a matching Id, or null if none
            // matches.
            for (int index = 0; index < ambiences.Length; index++)
            {
                if (ambiences[index].Id == id)
                {
                    return ambiences[index];
                }
            }

            return null;
        }
    }
}

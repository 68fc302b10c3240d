using System;
using UnityEngine;

namespace Modules.Vfx
{
    /// <summary>
    /// How one effect is placed and how long it lives. A duration of zero or less lets playOnce
    /// decide: the effect then ends after its own length from the database, or else lives until
    /// it is disposed.
    /// </summary>
    [Serializable]
    public class VfxArguments
    {
        public Vector3 positionOffset;

        /// <summary>
        /// Euler angles.
        /// </summary>
        public Vector3 rotationOffset;

        public Vector3 scale = Vector3.one;

        public float duration;

        /// <summary>
        /// Detaches the effect from the parent it was spawned on, once placed there.
        /// </summary>
        public bool setParentNull;

        public bool playOnce;
    }
}

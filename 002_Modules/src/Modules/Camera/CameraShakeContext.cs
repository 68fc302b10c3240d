using System;
using Core.Interface;
using UnityEngine;

namespace Modules.Camera
{
    /// <summary>
    /// A shake of the camera config: the camera jumps to a random point within offset of its rest
    /// position, intensity times a second, for duration seconds; with decreaseOverTime the jumps
    /// shrink to nothing by the end.
    /// </summary>
    [Serializable]
    public class CameraShakeContext : IShakeCameraContext
    {
        [SerializeField]
        private string id;

        [SerializeField]
        private float offset;

        [SerializeField]
        private float intensity;

        [SerializeField]
        private float duration;

        [SerializeField]
        private bool decreaseOverTime;

        public string Id
        {
            get { return id; }
        }

        public float Offset
        {
            get { return offset; }
        }

        public float Intensity
        {
            get { return intensity; }
        }

        public float Duration
        {
            get { return duration; }
        }

        public bool DecreaseOverTime
        {
            get { return decreaseOverTime; }
        }
    }
}

using Core.Interface;
using UnityEngine;

namespace Modules.Camera
{
    /// <summary>
    /// Moves the camera's pivot to a fixed position; completed once the camera reports it there.
    /// </summary>
    public class CameraPositionContext : ICameraPositionContext
    {
        private readonly bool instant;
        private readonly Vector3 position;
        private readonly float speed;
        private bool completed;

        public CameraPositionContext(bool instant, Vector3 position, float speed)
        {
            this.instant = instant;
            this.position = position;
            this.speed = speed;
        }

        public bool Completed
        {
            get { return completed; }
        }

        public bool Instant
        {
            get { return instant; }
        }

        public Vector3 Position
        {
            get { return position; }
        }

        public float Speed
        {
            get { return speed; }
        }

        public Vector3 Aim
        {
            get { return position; }
        }

        /// <summary>
        /// Marks the context completed when the position is reached.
        /// </summary>
        public bool DestinationReached(Vector3 currentPosition, float epsillon)
        {
            completed = Mathf.Abs(currentPosition.x - position.x) <= epsillon && Mathf.Abs(currentPosition.z - position.z) <= epsillon;
            return completed;
        }
    }
}

using Core.Interface;
using UnityEngine;

namespace Modules.Camera
{
    /// <summary>
    /// Moves the camera's pivot to a fixed position; completed once the camera reports it there.
    /// </summary>
    public class CameraPositionContext : ICameraPositionContext
    {
        public CameraPositionContext(bool instant, Vector3 position, float speed)
        {
            Instant = instant;
            Position = position;
            Speed = speed;
        }

        public bool Completed { get; private set; }
        public bool Instant { get; }
        public Vector3 Position { get; }
        public float Speed { get; }
        public Vector3 Aim => Position;

        /// <summary>
        /// Marks the context completed when the position is reached.
        /// </summary>
        public bool DestinationReached(Vector3 currentPosition, float epsillon)
        {
            Completed = Mathf.Abs(currentPosition.x - Position.x) <= epsillon && Mathf.Abs(currentPosition.z - Position.z) <= epsillon;
            return Completed;
        }
    }
}

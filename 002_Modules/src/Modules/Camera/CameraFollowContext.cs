using System;
using Core.Interface;
using UnityEngine;

namespace Modules.Camera
{
    /// <summary>
    /// Keeps the camera's pivot on a moving position, read again every frame. It never completes:
    /// it lasts until another position context replaces it.
    /// </summary>
    public class CameraFollowContext : ICameraPositionContext
    {
        private readonly Func<Vector3> getPosition;

        /// <summary>
        /// position is where the followed one starts; getPosition gives it every frame after.
        /// </summary>
        public CameraFollowContext(bool instant, Vector3 position, float speed, Func<Vector3> getPosition)
        {
            Instant = instant;
            Speed = speed;
            this.getPosition = getPosition;
        }

        public bool Completed => false;
        public bool Instant { get; }
        public Vector3 Position => getPosition();
        public float Speed { get; }
        public Vector3 Aim => Position;

        public bool DestinationReached(Vector3 currentPosition, float epsillon)
        {
            var position = Position;
            return Mathf.Abs(currentPosition.x - position.x) <= epsillon && Mathf.Abs(currentPosition.z - position.z) <= epsillon;
        }
    }
}

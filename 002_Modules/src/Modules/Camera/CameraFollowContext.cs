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
        private readonly bool instant;
        private readonly Vector3 startPosition;
        private readonly float speed;
        private readonly Func<Vector3> getPosition;

        /// <summary>
        /// position is followed while getPosition is null.
        /// </summary>
        public CameraFollowContext(bool instant, Vector3 position, float speed, Func<Vector3> getPosition)
        {
            this.instant = instant;
            startPosition = position;
            this.speed = speed;
            this.getPosition = getPosition;
        }

        public bool Completed
        {
            get { return false; }
        }

        public bool Instant
        {
            get { return instant; }
        }

        public Vector3 Position
        {
            get { return getPosition != null ? getPosition() : startPosition; }
        }

        public float Speed
        {
            get { return speed; }
        }

        public Vector3 Aim
        {
            get { return Position; }
        }

        public bool DestinationReached(Vector3 currentPosition, float epsillon)
        {
            var position = Position;
            return Mathf.Abs(currentPosition.x - position.x) <= epsillon && Mathf.Abs(currentPosition.z - position.z) <= epsillon;
        }
    }
}

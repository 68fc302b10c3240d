using Core.Interface;
using UnityEngine;

namespace Modules.Camera
{
    /// <summary>
    /// Turns the camera's pivot to a yaw angle in degrees; completed once the camera reports it
    /// there.
    /// </summary>
    public class CameraRotationContext : ICameraRotationContext
    {
        public CameraRotationContext(bool instant, float direction, float speed)
        {
            Instant = instant;
            Angle = Quaternion.Euler(0f, direction, 0f);
            Speed = speed;
        }

        public bool Completed { get; private set; }
        public bool Instant { get; }
        public Quaternion Angle { get; }
        public float Speed { get; }

        /// <summary>
        /// Marks the context completed when the angle is reached.
        /// </summary>
        public bool AngleReached(Quaternion currentAngle, float epsillon)
        {
            Completed = Quaternion.Angle(currentAngle, Angle) <= epsillon;
            return Completed;
        }
    }
}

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
        private readonly bool instant;
        private readonly Quaternion angle;
        private readonly float speed;
        private bool completed;

        public CameraRotationContext(bool instant, float direction, float speed)
        {
            this.instant = instant;
            angle = Quaternion.Euler(0f, direction, 0f);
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

        public Quaternion Angle
        {
            get { return angle; }
        }

        public float Speed
        {
            get { return speed; }
        }

        /// <summary>
        /// Marks the context completed when the angle is reached.
        /// </summary>
        public bool AngleReached(Quaternion currentAngle, float epsillon)
        {
            completed = Quaternion.Angle(currentAngle, angle) <= epsillon;
            return completed;
        }
    }
}

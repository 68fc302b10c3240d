using Core.Interface;
using UnityEngine;

namespace Modules.Camera
{
    /// <summary>
    /// Brings the camera to a zoom, the distance it has moved forward from its support; completed
    /// once the camera reports it there.
    /// </summary>
    public class CameraZoomContext : ICameraZoomContext
    {
        public CameraZoomContext(bool instant, float zoom, float speed)
        {
            Instant = instant;
            Zoom = zoom;
            Speed = speed;
        }

        public bool Completed { get; private set; }
        public bool Instant { get; }
        public float Zoom { get; }
        public float Speed { get; }

        /// <summary>
        /// Marks the context completed when the height is reached.
        /// </summary>
        public bool ZoomReached(Vector3 currentPosition, Vector3 target, float epsillon)
        {
            Completed = Mathf.Abs(currentPosition.y - target.y) <= epsillon;
            return Completed;
        }
    }
}

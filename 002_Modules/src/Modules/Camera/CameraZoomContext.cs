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
        private readonly bool instant;
        private readonly float zoom;
        private readonly float speed;
        private bool completed;

        public CameraZoomContext(bool instant, float zoom, float speed)
        {
            this.instant = instant;
            this.zoom = zoom;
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

        public float Zoom
        {
            get { return zoom; }
        }

        public float Speed
        {
            get { return speed; }
        }

        /// <summary>
        /// Marks the context completed when the height is reached.
        /// </summary>
        public bool ZoomReached(Vector3 currentPosition, Vector3 target, float epsillon)
        {
            completed = Mathf.Abs(currentPosition.y - target.y) <= epsillon;
            return completed;
        }
    }
}

using UnityEngine;

namespace Modules.Camera
{
    /// <summary>
    /// The horizontal plane of the camera's pivot. The camera always aims at its pivot, so the
    /// pivot for a point to look at is that point brought to the plane's height, whatever the zoom
    /// and rotation.
    /// </summary>
    class CameraPlane : ICameraPlane
    {
        private readonly CameraPlaneConfig config;
        private Rect borders;

        public CameraPlane(CameraPlaneConfig config)
        {
            this.config = config;
            borders = config.Borders;
        }

        public CameraPlaneConfig Config
        {
            get { return config; }
        }

        public Vector3 GetPositionOnPlane(Vector3 posToLookAt, float zoom, float rotation)
        {
            return new Vector3(posToLookAt.x, config.Height, posToLookAt.z);
        }

        public void SetMinMaxBorder(Rect newBorders)
        {
            borders = newBorders;
        }

        public Vector3 GetPointInBorders(Vector3 point)
        {
            return new Vector3(Mathf.Clamp(point.x, borders.xMin, borders.xMax), point.y, Mathf.Clamp(point.z, borders.yMin, borders.yMax));
        }
    }
}

using System;
using UnityEngine;

namespace Modules.Camera
{
    /// <summary>
    /// The plane the camera's pivot moves on (its height and borders) and how the camera sits on
    /// the pivot: its support's offset, its pitch, the pivot's starting yaw and the zoom range.
    /// </summary>
    [Serializable]
    public class CameraPlaneConfig
    {
        [SerializeField]
        private float height;

        [SerializeField]
        private Rect borders = new Rect(-50f, -50f, 100f, 100f);

        [SerializeField]
        private Vector3 supportPosition = new Vector3(0f, 10f, -10f);

        [SerializeField]
        private float cameraAngle = 45f;

        [SerializeField]
        private float pivotRotation = 315f;

        [SerializeField]
        private float minZoom;

        [SerializeField]
        private float maxZoom = 8f;

        public float Height
        {
            get { return height; }
        }

        /// <summary>
        /// x and y of the rect are the plane's x and z.
        /// </summary>
        public Rect Borders
        {
            get { return borders; }
        }

        public Vector3 SupportPosition
        {
            get { return supportPosition; }
        }

        public float CameraAngle
        {
            get { return cameraAngle; }
        }

        public float PivotRotation
        {
            get { return pivotRotation; }
        }

        public float MinZoom
        {
            get { return minZoom; }
        }

        public float MaxZoom
        {
            get { return maxZoom; }
        }
    }
}

/*
 * Camera plane with a config that maps a look-at point, zoom and rotation to a position and keeps
 * a Rect border for GetPointInBorders.
 */
using UnityEngine;

namespace Modules.Camera
{
    interface ICameraPlane
    {
        CameraPlaneConfig Config { get; }

        Vector3 GetPositionOnPlane(Vector3 posToLookAt, float zoom, float rotation);

        void SetMinMaxBorder(Rect newBorders);

        Vector3 GetPointInBorders(Vector3 point);
    }
}

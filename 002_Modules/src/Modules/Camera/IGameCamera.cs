/*
 * Game camera set up with Init, then steered by separate free, position, rotation, zoom and shake
 * contexts, with an OnContextCompleted event; the vignette is read and set as an AmbienceInfo.
 */
using Core.Interface;
using Modules.Ambience;
using System;
using UnityEngine;

namespace Modules.Camera
{
    public interface IGameCamera
    {
        Vector3 CurrentPivotPosition { get; }
        Vector3 CurrentCameraPosition { get; }
        /// <summary>
        /// Written in full because inside Modules.Camera the plain name Camera would resolve to
        /// this namespace, not the Unity type.
        /// </summary>
        UnityEngine.Camera Camera { get; }

        float Zoom { get; }

        Quaternion Rotation { get; }

        Transform HolderTransform { get; }

        event Action OnContextCompleted;

        void Init(Vector3 pivotPosition, Vector3 supportPosition, float pivotRotation, float cameraAngle);

        void ResetPivotOnPosition(Vector3 position);

        void SetFreeCameraContext(ICameraPositionContext newContext);

        void SetPositionContext(ICameraPositionContext newContext);

        void SetRotationContext(ICameraRotationContext newContext);

        void SetZoomContext(ICameraZoomContext newContext);

        void SetShakeContext(IShakeCameraContext newContext);

        AmbienceInfo GetVignette();

        void SetVignette(AmbienceInfo ambience);

        void ToggleCamera(bool isEnabled);

        void BorrowCamera(Transform parent);

        void ResetCamera(Vector3 focusPosition);
    }
}

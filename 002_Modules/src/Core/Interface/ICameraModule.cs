using System;
using Core.DataTypes;
using Modules.Ambience;
using Modules.Camera;
using UnityEngine;

namespace Core.Interface
{
    /// <summary>
    /// Camera contract: movement goes through position, rotation, zoom and shake contexts, and most
    /// calls hand back a Unity Coroutine to wait on.
    /// </summary>
    public interface ICameraModule : IBaseModule, IDisposable
    {
        #region IConfigurable

        /// <summary>
        /// Overload without a forced position.
        /// </summary>
        Coroutine HookOnPlane(bool instant, float speed);
        Coroutine HookOnPlane(bool instant, Vector3 forcedPosition, float speed);

        #endregion
        
        /// <summary>
        /// Add the IGameCamera object to this module references
        /// </summary>
        void RegisterCamera(IGameCamera gameCamera);

        /// <summary>
        /// This method is used mainly by the UI module to share the actual camera's hider.
        /// The CameraModule register the default hider only after all the other modules are registered
        /// </summary>
        void RegisterCameraHider(ICameraHider hider);

        /// <summary>
        /// This method registers the camera controller.
        /// It is called by the camera when we finished instantiaing all the components
        /// </summary>
        void RegisterCameraController(CameraController controller);

        /// <summary>
        /// Removes the IGameCamera object from this module references
        /// </summary>
        void UnregisterCamera();

        /// <summary>
        /// This method removes the default hider from this module references
        /// </summary>
        void UnregisterHider();

        /// <summary>
        /// This method is called by the controller when he's removed from his parent GameObject
        /// </summary>
        void UnregisterController();


        /// <summary>
        /// Represents the position of the camera's pivot holder
        /// </summary>
        Vector3 PivotPosition { get; }

        /// <summary>
        /// Represents the position of the camera in the scene
        /// </summary>
        Vector3 CameraPosition { get; }

        /// <summary>
        /// Represents the current zoom of the camera
        /// A.k.a by how much the camera is off his original position 
        /// </summary>
        float CurrentZoom { get; }

        /// <summary>
        /// transformZ is passed alongside the screen position for the conversion.
        /// </summary>
        Vector3 ScreenToWorldPoint(Vector3 screenPosition, float transformZ);
        Ray ScreenPointToRay(Vector3 position);
        
        Vector3 WorldToScreenPoint(Vector3 worldPosition);
        /// <summary>
        /// Returns only a Vector2, so any depth from the conversion is not available here.
        /// </summary>
        Vector2 WorldToViewportPoint(Vector3 worldPosition);
        Vector3 ScreenToViewportPoint(Vector3 screenPosition);
        
        /// <summary>
        /// Zoom and rotation are passed in explicitly.
        /// </summary>
        Vector3 ProjectPositionOnPlane(Vector3 posToLookAt, float zoom, float rotation);

        /// <summary>
        /// A delegate is taken rather than a position, so the position can be read again each time
        /// it is needed.
        /// </summary>
        void HookMovementSphere(Func<Vector3> getPositionFunc);

        void ReleaseMovementSphere();

        Coroutine SetFreeCameraContext(ICameraPositionContext context);

        Coroutine SetPositionContext(ICameraPositionContext context);

        Coroutine SetRotationContext(ICameraRotationContext context);

        Coroutine SetZoomContext(ICameraZoomContext context);

        /// <summary>
        /// Selects a shake by id; the overload below takes a full context instead.
        /// </summary>
        void SetShakeContext(CameraShakeId id);

        void SetShakeContext(CameraShakeContext shake);

        Coroutine MoveOnPlane(Vector3 movement, float speed, bool instant = false);

        Coroutine Zoom(float zoomAmount, float speed, bool instant = false);

        Coroutine Rotate(float rotationAmount, float speed, bool instant);
        
        AmbienceInfo GetCameraVignetteInfo();
        
        /// <summary>
        /// Meant to be run as a coroutine.
        /// </summary>
        System.Collections.IEnumerator SetCameraVignette(AmbienceInfo ambience);

        void ToggleCameraMovementLock(bool isLocked);

        /// <summary>
        /// Lock all options of the cameraController for ScreenCapture
        /// </summary>
        /// <param name="isLocked"></param>
        void ToggleAllCameraMovementLock(bool isLocked);

        void ToggleCamera(bool isEnabled);

        void BorrowCamera(Transform parent);

        /// <summary>
        /// Reset camera (position, rotation and zoom) as if it was at it's default position
        /// </summary>
        /// <param name="focusPosition">If the camera reset is made, where the camera look at.</param>
        Coroutine ResetCamera(Vector3 focusPosition);
    }
    
    /// <summary>
    /// <para>ICameraPositionContext: </para>
    /// Interface to change the selected context of a PositionEngine to another.
    /// </summary>
    public interface ICameraPositionContext
    {
        /// <summary>
        /// Return true when the given context has reached its final result
        /// (Called by the position context executer in the CameraController object witch hold all context's logic)
        /// </summary>
        bool Completed { get; }
        
        /// <summary>
        /// Return true when this context is intended to be instantiated
        /// (Called by the position context executer in the CameraController object witch hold all context's logic)
        /// </summary>
        bool Instant { get; }
        
        /// <summary>
        /// Return the desired position
        /// If instant is True, it should represent the final position, where the camera should land
        /// If instant is False, it should represent the actual bufferized position, where the camera should be at the end of the frame.
        /// (Also known as the fake position)
        /// (Called by the position context executer in the CameraController object witch hold all context's logic)
        /// </summary>
        Vector3 Position { get; }
        
        /// <summary>
        /// Return the movement speed
        /// If Instant is True, this value will bu ignored
        /// </summary>
        float Speed { get; }

        // The following value is be used by the shake context
        Vector3 Aim { get; }

        /// <summary>
        /// Check to see if the final position has been reached
        /// We only check for equality in the X and Z axis as the Y axis will change for zoom, and thus should not be checked.
        /// </summary> 
        /// 
        /// <param name="currentPosition">The current position of the camera</param>
        /// <param name="epsillon">The minimum length before two axis are able to be assumed as equals</param>
        /// 
        /// <returns>Return true when close from the destination by espillon</returns>
        bool DestinationReached(Vector3 currentPosition, float epsillon);
    }

    /// <summary>
    /// <para>ICameraRotationContext: </para>
    /// Interface to change the selected context of a RotationEngine to another.
    /// </summary>
    public interface ICameraRotationContext
    {
        /// <summary>
        /// Return true when the given context has reached its final result
        /// (Called by the rotation context executer in the CameraController object witch hold all context's logic)
        /// </summary>
        bool Completed { get; }
        
        /// <summary>
        /// Return true when this context is intended to be instantiated
        /// (Called by the rotation context executer in the CameraController object witch hold all context's logic)
        /// </summary>
        bool Instant { get; }
        
        /// <summary>
        /// Return the desired angle
        /// If instant is True, it should represent the final angle, where the camera should land
        /// If instant is False, it should represent the actual bufferized angle, where the camera should be at the end of the frame.
        /// (Also known as the fake angle)
        /// (Called by the rotation context executer in the CameraController object witch hold all context's logic)
        /// </summary>
        Quaternion Angle { get; }
        
        /// <summary>
        /// Return the rotation speed
        /// If Instant is True, this value will bu ignored
        /// </summary>
        float Speed { get; }

        /// <summary>
        /// Check to see if the final angle has been reached
        /// </summary>
        /// <param name="epsillon">The minimum angle offset accepted</param>
        /// 
        /// <returns>Return true when close from the destination by espillon</returns>
        bool AngleReached(Quaternion currentAngle, float epsillon);
    }

    /// <summary>
    /// <para>ICameraZoomContext: </para>
    /// Interface to change the selected context of a ZoomEngine to another.
    /// </summary>
    public interface ICameraZoomContext
    {
        /// <summary>
        /// Return true when the given context has reached its final result
        /// (Called by the zoom context executer in the CameraController object witch hold all context's logic)
        /// </summary>
        bool Completed { get; }
        
        /// <summary>
        /// Return true when this context is intended to be instantiated
        /// (Called by the zoom context executer in the CameraController object witch hold all context's logic)
        /// </summary>
        bool Instant { get; }
        
        /// <summary>
        /// Return the desired zoom
        /// If instant is True, it should represent the final zoom, where the camera should land
        /// If instant is False, it should represent the actual bufferized zoom, where the camera should be at the end of the frame.
        /// (Also known as the fake zoom)
        /// (Called by the zoom context executer in the CameraController object witch hold all context's logic)
        /// </summary>
        float Zoom { get; }
        
        /// <summary>
        /// Return the zoom speed
        /// If Instant is True, this value will bu ignored
        /// </summary>
        float Speed { get; }

        /// <summary>
        /// Check to see if the final zoom has been reached
        /// We only check the Y axis as only the Y axis changes for zoom.
        /// </summary> 
        /// 
        /// <param name="currentPosition">The current position of the camera</param>
        /// <param name="target">The position the camera should reach</param>
        /// <param name="epsillon">The minimum length before Y axis are able to be assumed as equals</param>
        /// 
        /// <returns>Return true when close from the destination by espillon</returns>
        bool ZoomReached(Vector3 currentPosition, Vector3 target, float epsillon);
    }

    /// <summary>
    /// Shake settings: offset, intensity, duration and whether the effect decreases over time.
    /// </summary>
    public interface IShakeCameraContext
    {
        float Offset { get; }

        float Intensity { get; }

        float Duration { get; }

        bool DecreaseOverTime { get; }
    }
}

/*
 * Loads the module config, builds the plane from it, then loads and instantiates the rig prefab,
 * in that order, since the prefab path comes from the config. Each camera request stores its
 * context in one of three slots (position, rotation, zoom) before handing it to the registered
 * GameCamera, and the waiting coroutine compares that slot with its own context by reference.
 * Moves and HookOnPlane targets are clamped into the plane's borders, zoom targets add up in
 * zoomTarget, and ResetCamera clears every slot so that any waiting coroutine ends.
 */
using System;
using System.Collections;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Interface;
using Modules.Ambience;
using UnityEngine;

namespace Modules.Camera
{
    /// <summary>
    /// Creates the camera rig from its config's prefab (the rig's GameCamera and CameraController
    /// register themselves as they wake) and drives it through contexts. The coroutine returned
    /// for a context ends when the context completes or another one replaces it.
    /// </summary>
    public class CameraModule : BaseModule, ICameraModule
    {
        private CameraModuleConfig config;

        private IAssetRequest<CameraModuleConfig> configRequest;

        private IAssetRequest<GameObject> prefabRequest;

        private GameObject cameraObject;

        private ICameraPlane plane;

        private IGameCamera gameCamera;

        private ICameraHider hider;

        private CameraController controller;

        /// <summary>
        /// Latest position context sent to the camera. Free moves and plane hooks share this slot,
        /// so either replaces the other.
        /// </summary>
        private ICameraPositionContext positionContext;

        private ICameraRotationContext rotationContext;

        private ICameraZoomContext zoomContext;

        /// <summary>
        /// The zoom the last Zoom call aims at, so that calls made while zooming add up.
        /// </summary>
        private float zoomTarget;

        public CameraModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
        {
        }

        protected override IEnumerator Initialize_Internal()
        {
            configRequest = AssetBundleModule.GetAsset<CameraModuleConfig>(moduleConfigPath);
            AddManagedRequest(configRequest);

            // The config must be loaded before the plane or the prefab path can be read.
            yield return configRequest;

            config = configRequest.Asset;
            plane = new CameraPlane(config.PlaneConfig);

            prefabRequest = AssetBundleModule.GetAsset<GameObject>(config.CameraPrefab);
            AddManagedRequest(prefabRequest);

            yield return prefabRequest;

            // Instantiating wakes the rig's GameCamera, whose Awake calls RegisterCamera, so
            // gameCamera is set before Init below uses it.
            cameraObject = UnityEngine.Object.Instantiate(prefabRequest.Asset);
            // Keeps the rig across scene loads; only Dispose destroys it.
            UnityEngine.Object.DontDestroyOnLoad(cameraObject);

            var planeConfig = plane.Config;
            // Starts the pivot at plane height above the world origin, that is (0, Height, 0),
            // turned to the config's PivotRotation.
            gameCamera.Init(plane.GetPositionOnPlane(Vector3.zero, 0f, planeConfig.PivotRotation), planeConfig.SupportPosition, planeConfig.PivotRotation, planeConfig.CameraAngle);

            // If the rig has no CameraHider, hider stays null and the movement sphere calls below
            // do nothing.
            RegisterCameraHider(cameraObject.GetComponentInChildren<CameraHider>());
        }

        public Coroutine HookOnPlane(bool instant, float speed)
        {
            // Re-hooking on the current pivot brings it back to plane height and inside the
            // borders.
            return HookOnPlane(instant, PivotPosition, speed);
        }

        /// <summary>
        /// Moves the pivot to the plane point that looks at forcedPosition, kept in the borders.
        /// </summary>
        public Coroutine HookOnPlane(bool instant, Vector3 forcedPosition, float speed)
        {
            // The point is lifted to plane height and then clamped. For example, with borders
            // (-50, -50, 100, 100) and height 5, a forcedPosition of (70, 0, 10) gives (50, 5,
            // 10).
            var position = plane.GetPointInBorders(ProjectPositionOnPlane(forcedPosition, CurrentZoom, gameCamera.Rotation.eulerAngles.y));
            return SetPositionContext(new CameraPositionContext(instant, position, speed));
        }

        public void RegisterCamera(IGameCamera gameCamera)
        {
            this.gameCamera = gameCamera;
        }

        public void RegisterCameraHider(ICameraHider hider)
        {
            this.hider = hider;
        }

        public void RegisterCameraController(CameraController controller)
        {
            this.controller = controller;
        }

        public void UnregisterCamera()
        {
            gameCamera = null;
        }

        public void UnregisterHider()
        {
            hider = null;
        }

        public void UnregisterController()
        {
            controller = null;
        }

        /// <summary>
        /// These properties and the screen conversions below all read through the registered
        /// GameCamera, so they need one registered.
        /// </summary>
        public Vector3 PivotPosition
        {
            get { return gameCamera.CurrentPivotPosition; }
        }

        public Vector3 CameraPosition
        {
            get { return gameCamera.CurrentCameraPosition; }
        }

        public float CurrentZoom
        {
            get { return gameCamera.Zoom; }
        }

        /// <summary>
        /// transformZ is the distance from the camera of the point returned.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 screenPosition, float transformZ)
        {
            return gameCamera.Camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, transformZ));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return gameCamera.Camera.ScreenPointToRay(position);
        }

        public Vector3 WorldToScreenPoint(Vector3 worldPosition)
        {
            return gameCamera.Camera.WorldToScreenPoint(worldPosition);
        }

        public Vector2 WorldToViewportPoint(Vector3 worldPosition)
        {
            return gameCamera.Camera.WorldToViewportPoint(worldPosition);
        }

        public Vector3 ScreenToViewportPoint(Vector3 screenPosition)
        {
            return gameCamera.Camera.ScreenToViewportPoint(screenPosition);
        }

        public Vector3 ProjectPositionOnPlane(Vector3 posToLookAt, float zoom, float rotation)
        {
            return plane.GetPositionOnPlane(posToLookAt, zoom, rotation);
        }

        public void HookMovementSphere(Func<Vector3> getPositionFunc)
        {
            if (hider != null)
            {
                hider.HookMovementSphere(getPositionFunc);
            }
        }

        public void ReleaseMovementSphere()
        {
            if (hider != null)
            {
                hider.ReleaseMovementSphere();
            }
        }

        public Coroutine SetFreeCameraContext(ICameraPositionContext context)
        {
            positionContext = context;
            gameCamera.SetFreeCameraContext(context);
            // The coroutine ends when the context completes or when a later position or free
            // context takes the slot.
            return StartCoroutine(WaitForContext(() => context.Completed || positionContext != context));
        }

        public Coroutine SetPositionContext(ICameraPositionContext context)
        {
            positionContext = context;
            gameCamera.SetPositionContext(context);
            return StartCoroutine(WaitForContext(() => context.Completed || positionContext != context));
        }

        public Coroutine SetRotationContext(ICameraRotationContext context)
        {
            rotationContext = context;
            gameCamera.SetRotationContext(context);
            return StartCoroutine(WaitForContext(() => context.Completed || rotationContext != context));
        }

        public Coroutine SetZoomContext(ICameraZoomContext context)
        {
            zoomContext = context;
            gameCamera.SetZoomContext(context);
            return StartCoroutine(WaitForContext(() => context.Completed || zoomContext != context));
        }

        /// <summary>
        /// Checks once per frame. A context that never completes, such as a follow context, ends
        /// its wait only when it is replaced or reset.
        /// </summary>
        private IEnumerator WaitForContext(Func<bool> done)
        {
            while (!done())
            {
                yield return null;
            }
        }

        /// <summary>
        /// An id that is not in the config only logs a warning.
        /// </summary>
        public void SetShakeContext(CameraShakeId id)
        {
            // Compares each configured string id as a CameraShakeId, and the first match wins.
            var shake = config.Shakes.Find(e => new CameraShakeId(e.Id) == id);

            if (shake == null)
            {
                Debug.LogWarning(string.Format("CameraModule.SetShakeContext: no shake with id {0}.", id));
                return;
            }

            SetShakeContext(shake);
        }

        public void SetShakeContext(CameraShakeContext shake)
        {
            gameCamera.SetShakeContext(shake);
        }

        /// <summary>
        /// movement is taken in the camera's frame (forward is where it looks) on the plane, and
        /// the pivot stays in the plane's borders.
        /// </summary>
        public Coroutine MoveOnPlane(Vector3 movement, float speed, bool instant = false)
        {
            // Only the camera's yaw is applied and movement.y is dropped. For example, with yaw
            // 90, a movement of (0, 0, 1) becomes (1, 0, 0).
            var direction = Quaternion.Euler(0f, gameCamera.Rotation.eulerAngles.y, 0f) * new Vector3(movement.x, 0f, movement.z);
            // The pivot keeps its height, because direction has no y component; only x and z are
            // clamped to the borders.
            var position = plane.GetPointInBorders(PivotPosition + direction);
            return SetFreeCameraContext(new CameraPositionContext(instant, position, speed));
        }

        /// <summary>
        /// A positive amount brings the camera closer, within the plane config's zoom range.
        /// </summary>
        public Coroutine Zoom(float zoomAmount, float speed, bool instant = false)
        {
            var planeConfig = plane.Config;
            // Adds to the last target rather than to the current zoom. For example, with range 0
            // to 8 and a target of 6, two calls of +2 give 8 and then still 8.
            zoomTarget = Mathf.Clamp(zoomTarget + zoomAmount, planeConfig.MinZoom, planeConfig.MaxZoom);
            return SetZoomContext(new CameraZoomContext(instant, zoomTarget, speed));
        }

        public Coroutine Rotate(float rotationAmount, float speed, bool instant)
        {
            // Starts from the holder's current yaw, so a call made mid-turn measures from where
            // the turn has got to, unlike Zoom.
            return SetRotationContext(new CameraRotationContext(instant, gameCamera.Rotation.eulerAngles.y + rotationAmount, speed));
        }

        public AmbienceInfo GetCameraVignetteInfo()
        {
            return gameCamera.GetVignette();
        }

        public IEnumerator SetCameraVignette(AmbienceInfo ambience)
        {
            // Takes effect at once, so the enumerator ends without waiting.
            gameCamera.SetVignette(ambience);
            yield break;
        }

        /// <summary>
        /// Does nothing while no controller is registered.
        /// </summary>
        public void ToggleCameraMovementLock(bool isLocked)
        {
            if (controller != null)
            {
                controller.ToggleCameraMovementLock(isLocked);
            }
        }

        public void ToggleAllCameraMovementLock(bool isLocked)
        {
            if (controller != null)
            {
                controller.ToggleAllCameraMovementLock(isLocked);
            }
        }

        public void ToggleCamera(bool isEnabled)
        {
            gameCamera.ToggleCamera(isEnabled);
        }

        public void BorrowCamera(Transform parent)
        {
            gameCamera.BorrowCamera(parent);
        }

        public Coroutine ResetCamera(Vector3 focusPosition)
        {
            // Matches the camera, which ResetCamera returns to zoom 0, so the next Zoom call adds
            // from 0.
            zoomTarget = 0f;
            // Clearing the slots makes every pending wait predicate true, because the slot no
            // longer holds its context.
            positionContext = null;
            rotationContext = null;
            zoomContext = null;
            gameCamera.ResetCamera(ProjectPositionOnPlane(focusPosition, 0f, plane.Config.PivotRotation));
            // The predicate is already true, so this coroutine ends without waiting for a frame.
            return StartCoroutine(WaitForContext(() => true));
        }

        public override void Dispose()
        {
            if (cameraObject != null)
            {
                // The rig's GameCamera unregisters itself from its own OnDestroy.
                UnityEngine.Object.Destroy(cameraObject);
                cameraObject = null;
            }

            base.Dispose();
        }
    }
}

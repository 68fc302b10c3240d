using System;
using Core.Interface;
using Modules.Ambience;
using UnityEngine;

namespace Modules.Camera
{
    /// <summary>
    /// The camera rig: the holder sits on the pivot and turns around it, the support holds the
    /// camera at its offset and pitch, and the camera moves forward from the support by the zoom.
    /// Each frame it steps its position, rotation and zoom contexts (at the context's speed, as a
    /// share of the distance left per second) and its shake. It registers itself with the camera
    /// module when created.
    /// </summary>
    public class GameCamera : MonoBehaviour, IGameCamera
    {
        private const float PositionEpsilon = 0.01f;
        private const float AngleEpsilon = 0.5f;
        private const float ZoomEpsilon = 0.01f;

        [SerializeField]
        private Transform holder;

        [SerializeField]
        private Transform support;

        [SerializeField]
        private UnityEngine.Camera gameCamera;

        private ICameraPositionContext positionContext;
        private ICameraRotationContext rotationContext;
        private ICameraZoomContext zoomContext;
        private IShakeCameraContext shakeContext;

        private float zoom;
        private float defaultRotation;
        private float shakeTime;
        private float nextShakeTime;
        private Vector3 shakeOffset;
        private AmbienceInfo vignette;

        public event Action OnContextCompleted;

        public Vector3 CurrentPivotPosition
        {
            get { return holder.position; }
        }

        public Vector3 CurrentCameraPosition
        {
            get { return gameCamera.transform.position; }
        }

        public UnityEngine.Camera Camera
        {
            get { return gameCamera; }
        }

        public float Zoom
        {
            get { return zoom; }
        }

        public Quaternion Rotation
        {
            get { return holder.rotation; }
        }

        public Transform HolderTransform
        {
            get { return holder; }
        }

        private void Awake()
        {
            vignette = ScriptableObject.CreateInstance<AmbienceInfo>();
            GameEngine.Module<ICameraModule>().RegisterCamera(this);
        }

        private void OnDestroy()
        {
            GameEngine.Module<ICameraModule>().UnregisterCamera();
        }

        public void Init(Vector3 pivotPosition, Vector3 supportPosition, float pivotRotation, float cameraAngle)
        {
            defaultRotation = pivotRotation;
            holder.position = pivotPosition;
            holder.rotation = Quaternion.Euler(0f, pivotRotation, 0f);
            support.localPosition = supportPosition;
            support.localRotation = Quaternion.Euler(cameraAngle, 0f, 0f);
            SetZoom(0f);
        }

        /// <summary>
        /// Drops the position context and puts the pivot on position at once.
        /// </summary>
        public void ResetPivotOnPosition(Vector3 position)
        {
            positionContext = null;
            holder.position = position;
        }

        /// <summary>
        /// Player moves share the slot of the other position contexts: the latest one wins.
        /// </summary>
        public void SetFreeCameraContext(ICameraPositionContext newContext)
        {
            positionContext = newContext;
        }

        public void SetPositionContext(ICameraPositionContext newContext)
        {
            positionContext = newContext;
        }

        public void SetRotationContext(ICameraRotationContext newContext)
        {
            rotationContext = newContext;
        }

        public void SetZoomContext(ICameraZoomContext newContext)
        {
            zoomContext = newContext;
        }

        public void SetShakeContext(IShakeCameraContext newContext)
        {
            shakeContext = newContext;
            shakeTime = 0f;
            nextShakeTime = 0f;
        }

        public AmbienceInfo GetVignette()
        {
            return vignette;
        }

        public void SetVignette(AmbienceInfo ambience)
        {
            vignette = ambience;
        }

        public void ToggleCamera(bool isEnabled)
        {
            gameCamera.enabled = isEnabled;
        }

        /// <summary>
        /// Hands the camera to parent, as its first child, until ResetCamera.
        /// </summary>
        public void BorrowCamera(Transform parent)
        {
            gameCamera.transform.SetParent(parent, true);
            gameCamera.transform.SetAsFirstSibling();
        }

        /// <summary>
        /// Takes the camera back and puts the rig at once on focusPosition, with its starting
        /// rotation and no zoom or running context.
        /// </summary>
        public void ResetCamera(Vector3 focusPosition)
        {
            gameCamera.transform.SetParent(support, false);
            gameCamera.transform.localRotation = Quaternion.identity;
            positionContext = null;
            rotationContext = null;
            zoomContext = null;
            shakeContext = null;
            holder.position = focusPosition;
            holder.rotation = Quaternion.Euler(0f, defaultRotation, 0f);
            SetZoom(0f);
        }

        private void LateUpdate()
        {
            float step = Time.deltaTime;

            if (positionContext != null)
            {
                var context = positionContext;
                holder.position = context.Instant ? context.Position : Vector3.Lerp(holder.position, context.Position, context.Speed * step);

                if (context.DestinationReached(holder.position, PositionEpsilon) && context.Completed)
                {
                    positionContext = null;
                    ContextCompleted();
                }
            }

            if (rotationContext != null)
            {
                var context = rotationContext;
                holder.rotation = context.Instant ? context.Angle : Quaternion.Slerp(holder.rotation, context.Angle, context.Speed * step);

                if (context.AngleReached(holder.rotation, AngleEpsilon))
                {
                    rotationContext = null;
                    ContextCompleted();
                }
            }

            if (zoomContext != null)
            {
                var context = zoomContext;
                SetZoom(context.Instant ? context.Zoom : Mathf.Lerp(zoom, context.Zoom, context.Speed * step));

                if (context.ZoomReached(gameCamera.transform.position, support.TransformPoint(Vector3.forward * context.Zoom), ZoomEpsilon))
                {
                    zoomContext = null;
                    ContextCompleted();
                }
            }

            Shake(step);
        }

        private void Shake(float step)
        {
            if (shakeContext == null)
            {
                return;
            }

            shakeTime += step;

            if (shakeTime >= shakeContext.Duration)
            {
                shakeContext = null;
                shakeOffset = Vector3.zero;
            }
            else if (shakeTime >= nextShakeTime)
            {
                float strength = shakeContext.DecreaseOverTime ? 1f - shakeTime / shakeContext.Duration : 1f;
                shakeOffset = (Vector3)(UnityEngine.Random.insideUnitCircle * shakeContext.Offset * strength);
                nextShakeTime = shakeTime + 1f / Mathf.Max(shakeContext.Intensity, 1f);
            }

            SetZoom(zoom);
        }

        /// <summary>
        /// The camera is moved only while it is on its support, so a borrowed camera stays put.
        /// </summary>
        private void SetZoom(float value)
        {
            zoom = value;

            if (gameCamera.transform.parent == support)
            {
                gameCamera.transform.localPosition = Vector3.forward * zoom + shakeOffset;
            }
        }

        private void ContextCompleted()
        {
            if (OnContextCompleted != null)
            {
                OnContextCompleted();
            }
        }
    }
}

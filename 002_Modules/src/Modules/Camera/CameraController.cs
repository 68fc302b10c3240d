/*
 * Turns input into camera commands on the camera module: zoom, moving on the plane, drag panning
 * and stepping the rotation. Awake registers the controller and starts a coroutine that polls
 * input every frame. OnDestroy stops it and unregisters. ToggleAllCameraMovementLock pauses all
 * handling. ToggleCameraMovementLock stops only movement and panning, so zoom and rotation still
 * work.
 */
using Core.Enum;
using Core.Interface;
using UnityEngine;
using System.Collections;
using static Modules.AlbeTiaInput.InputRef;
using Modules.AlbeTiaInput;

namespace Modules.Camera {
    /// <summary>
    /// Class qui gère les inputs pour la gestion de la caméra.
    /// </summary>
    public class CameraController : MonoBehaviour {
        private ICameraModule cameraModule;
        private IInputModule inputModule;

        [SerializeField] private float moveBorder = 10;
        [SerializeField] private float moveSpeed = 10;
        /// <summary>
        /// Yaw angles in degrees that SwitchRotation steps through in order.
        /// </summary>
        [SerializeField] private int[] rotations = new int[] { 45, 135, 225, 315 };
        [SerializeField] private float rotationSpeed = 10;
        [SerializeField] private float zoomSpeed = 10;
        [SerializeField] private float zoomMoveSpeedFactor = .5f;
        [SerializeField] private float panSpeedMultiplier = 0.05f;

        /// <summary>
        /// Starts at index 3, which is 315° with the default array.
        /// </summary>
        private int rotationIndex = 3;

        private bool movementLocked = false;
        /// <summary>
        /// When set, the coroutine skips all four handlers in that frame.
        /// </summary>
        private bool lockAllMovement = false;
        private Vector3 panPosition;
        private Vector3 mousePosition;

        private void Awake() {
            cameraModule = GameEngine.Module<ICameraModule>();
            inputModule = GameEngine.Module<IInputModule>();

            cameraModule.RegisterCameraController(this);

            // Started by name so OnDestroy can stop it with the same string.
            StartCoroutine("CheckForInput");
        }

        private void OnDestroy() {
            StopCoroutine("CheckForInput");
            cameraModule.UnregisterController();
        }

        /// <summary>
        /// Stope temporairement l'input de déplacement de la caméra.
        /// </summary>
        /// <param name="isLocked">Il blocage ou non</param>
        public void ToggleCameraMovementLock(bool isLocked) {
            movementLocked = isLocked;
        }

        public void ToggleAllCameraMovementLock(bool isLocked) {
            lockAllMovement = isLocked;
        }

        private IEnumerator CheckForInput() {
            while (true) {

                if (!lockAllMovement) {
                    HandleZoom();
                    HandleMovement();
                    HandleRotation();
                    HandleCameraPan();
                }

                yield return null;
            }
        }

        private void HandleZoom() {
            if (inputModule.IsInputUsed(CameraZoomIn)) {
                cameraModule.Zoom(.1f, zoomSpeed);
            }
            if (inputModule.IsInputUsed(CameraZoomOut)) {
                cameraModule.Zoom(-.1f, zoomSpeed);
            }
        }

        private void HandleMovement() {
            if (movementLocked) {
                return;
            }

            Vector3 direction = Vector3.zero;

            // Edge scrolling: the cursor within moveBorder pixels of an edge moves the camera. The
            // limit of 30 pixels beyond the screen ignores cursors far outside the window.
            if (inputModule.IsInputUsed(MoveCameraUp) || (Input.mousePosition.y > UnityEngine.Screen.height - moveBorder && Input.mousePosition.y < UnityEngine.Screen.height + 30)) {
                direction += Vector3.forward * .25f;
            }
            if (inputModule.IsInputUsed(MoveCameraDown) || (Input.mousePosition.y < moveBorder && Input.mousePosition.y > -30)) {
                direction += Vector3.back * .25f;
            }
            if (inputModule.IsInputUsed(MoveCameraRight) || (Input.mousePosition.x > UnityEngine.Screen.width - moveBorder && Input.mousePosition.x < UnityEngine.Screen.width + 30)) {
                direction += Vector3.right * .25f;
            }
            if (inputModule.IsInputUsed(MoveCameraLeft) || (Input.mousePosition.x < moveBorder && Input.mousePosition.x > -30)) {
                direction += Vector3.left * .25f;
            }

            // An analog MoveCamera input replaces any key or edge direction built above.
            InputInfo input = inputModule.GetInputInfo(MoveCamera);
            if (input != null) {
                direction = new Vector3(input.AxisValue.x, 0, input.AxisValue.y);
            }

            if (direction != Vector3.zero) {
                // Speed drops as zoom rises. With speed 10, factor 0.5 and CurrentZoom 1, the
                // speed is 5.
                float moveSpeedModified = moveSpeed - moveSpeed * zoomMoveSpeedFactor * cameraModule.CurrentZoom;
                cameraModule.MoveOnPlane(direction, moveSpeedModified);
            }
        }

        private void HandleCameraPan() {
            if (movementLocked) {
                return;
            }

            InputInfo inputInfo = inputModule.GetInputInfo(CameraPan);

            // KeyDown records the anchor, and each held frame moves by the delta from the last
            // recorded position.
            if (inputInfo != null) {
                switch (inputInfo.Type) {
                    case EInputType.KeyDown:
                        mousePosition = Input.mousePosition;
                        break;
                    case EInputType.KeyHold:
                        ComputePanMovement();
                        break;
                }
            }
        }

        private void ComputePanMovement() {
            if (mousePosition != Input.mousePosition) {
                float moveSpeedModified = moveSpeed - moveSpeed * zoomMoveSpeedFactor * cameraModule.CurrentZoom;
                
                Vector3 direction = Input.mousePosition - mousePosition;
                direction *= -panSpeedMultiplier;
                // The delta is negated so the view follows the drag, and the vertical delta also
                // drives z. A delta of (20, -10) gives (-1, 0.5, 0.5).
                direction.z = direction.y;
                
                cameraModule.MoveOnPlane(direction, moveSpeedModified);
            }
            // Updated every held frame, so each move uses only that frame's delta.
            mousePosition = Input.mousePosition;
        }

        private void HandleRotation() {
            InputInfo input = inputModule.GetInputInfo(RotateCameraLeft);
            if (input != null && input.Type == EInputType.KeyDown) {
                SwitchRotation(1);
            }
            input = inputModule.GetInputInfo(RotateCameraRight);
            if (input != null && input.Type == EInputType.KeyDown) {
                SwitchRotation(-1);
            }
        }

        /// <summary>
        /// Wraps around both ends. From index 3, a step of +1 goes to 0 (45°), and from 0 a step of
        /// -1 goes to the last index.
        /// </summary>
        private void SwitchRotation(int direction) {
            rotationIndex += direction;
            if (rotationIndex < 0) {
                rotationIndex = rotations.Length - 1;
            }
            if (rotationIndex >= rotations.Length) {
                rotationIndex = 0;
            }
            CameraRotationContext context = new CameraRotationContext(false, rotations[rotationIndex], rotationSpeed);
            cameraModule.SetRotationContext(context);
        }
    }
}

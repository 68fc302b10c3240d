using System;
using UnityEngine;

namespace Modules.Camera
{
    /// <summary>
    /// Keeps the movement sphere (what clears the view around a moving entity) on the hooked
    /// position every frame, and hides it once released.
    /// </summary>
    public class CameraHider : MonoBehaviour, ICameraHider
    {
        [SerializeField]
        private Transform movementSphere;

        private Func<Vector3> getPosition;

        public void HookMovementSphere(Func<Vector3> getPositionFunc)
        {
            getPosition = getPositionFunc;
            movementSphere.gameObject.SetActive(true);
            movementSphere.position = getPosition();
        }

        public void ReleaseMovementSphere()
        {
            getPosition = null;
            movementSphere.gameObject.SetActive(false);
        }

        private void LateUpdate()
        {
            if (getPosition != null)
            {
                movementSphere.position = getPosition();
            }
        }
    }
}

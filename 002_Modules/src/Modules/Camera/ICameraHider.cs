/*
 * Hooks a position function, called for its current value, until released.
 */
using UnityEngine;

namespace Modules.Camera
{

    public interface ICameraHider
    {
        void HookMovementSphere(System.Func<Vector3> getPositionFunc);

        void ReleaseMovementSphere();
    }
}

/*
 * Turns a transform toward a stored world point a little each frame while enabled. SetLookAtTarget
 * enables it and sets the point, optionally snapping at once. UpdateRotation must be called every
 * frame to advance the turn, and it can switch the rotator off once the facing is within 5
 * degrees.
 */
using Modules.Board;
using UnityEngine;

namespace Modules.Character
{
    public class CharacterRotator : ICharacterRotator
    {
        public float SpeedMultiplier { get { return speedMultiplier; } set { speedMultiplier = value; } }

        /// <summary>
        /// Within this angle in degrees the rotation counts as done, which stops the lerp from
        /// creeping on toward the exact angle.
        /// </summary>
        private const float MinAngleToRotate = 5f;

        private float rotationSpeed;
        private Transform transform;
        private Vector3 LookAtTarget = Vector3.zero;
        private bool enabled;
        private float speedMultiplier = 1f;
        private bool disableOnCompletion = false;

        public CharacterRotator(Transform t, float rotationSpeed)
        {
            this.rotationSpeed = rotationSpeed;
            transform = t;
        }
        public void UpdateRotation()
        {
            if (!enabled)
            {
                return;
            }

            var direction = LookAtTarget - transform.position;
            // A target at the transform's own position gives no direction to look along, so
            // nothing is done.
            if (direction.sqrMagnitude < float.Epsilon)
            {
                return;
            }
            
            
            var rot = Quaternion.LookRotation(direction);

            if (Quaternion.Angle(rot, transform.rotation) < MinAngleToRotate)
            {
                if (disableOnCompletion)
                {
                    enabled = false;
                }
                return;
            }

            // Lerps a fraction of the remaining angle each frame, easing out: with speed 5,
            // multiplier 1 and 0.02 s frames, t is 0.1, so each frame covers a tenth of what is
            // left.
            transform.rotation = Quaternion.Lerp(transform.rotation, rot, rotationSpeed * speedMultiplier * Time.deltaTime);
        }

        public void SetLookAtTarget(Vector3 target, bool disableOnCompletion, bool isInstant = false)
        {
            this.disableOnCompletion = disableOnCompletion;
            Toggle(true);
            LookAtTarget = target;
            if (isInstant)
            {
                transform.LookAt(target);
            }
        }

        public void Toggle(bool isEnabled)
        {
            enabled = isEnabled;
        }
    }

}

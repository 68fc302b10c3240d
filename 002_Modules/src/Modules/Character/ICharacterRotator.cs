/*
 * Contract for turning a character toward a Vector3 target, with a speed multiplier, an on/off
 * toggle and an update step for rotation.
 */
using UnityEngine;

namespace Modules.Character
{
	interface ICharacterRotator
	{
		float SpeedMultiplier { set; get; }

		void Toggle(bool isEnabled);

		void UpdateRotation();

		void SetLookAtTarget(Vector3 target, bool disableOnCompletion, bool isInstant = false);
	}
}

/*
 * Waits delay seconds, then moves the camera to the source or the first available target, either
 * instantly or at speed, and waits for the camera module to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Interface;
using Modules.Camera;
using Modules.Effect;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Modules.Actions
{
	public class CameraFocusBehaviour : BaseBehaviour
	{
		[SerializeField] private EBaseEffectTarget target;
		[SerializeField] private bool isInstant;
		[SerializeField] private int speed;
		[SerializeField] private float delay;

		public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
		{
			yield return new WaitForSeconds(delay);

			ICameraModule cameraModule = GameEngine.Module<ICameraModule>();
			// The position is read after the delay. Any setting other than Source needs a
			// non-empty list, or indexing throws.
			Vector3 position = target == EBaseEffectTarget.Source ? source.Position : availableTargets[0].Position;
			CameraPositionContext context = new CameraPositionContext(isInstant, position, speed);
			yield return cameraModule.SetPositionContext(context);
		}
	}
}

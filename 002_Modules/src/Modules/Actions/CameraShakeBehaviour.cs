/*
 * Starts the camera shake identified by id and yields one frame without waiting for the shake to
 * end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.Actions
{
	public class CameraShakeBehaviour : BaseBehaviour
	{
		[SerializeField] private CameraShakeId id;

		public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
		{
		    GameEngine.Module<ICameraModule>().SetShakeContext(id);
		    yield return null;
		}
	}
}

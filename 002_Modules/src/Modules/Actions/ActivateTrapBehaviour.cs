/*
 * Does nothing but wait one frame; source, targets and onInterrupt are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.Actions
{
	public class ActivateTrapBehaviour : BaseBehaviour
	{
		public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
		{
			yield return null;
		}
	}
}

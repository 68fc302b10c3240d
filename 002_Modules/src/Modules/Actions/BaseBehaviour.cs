/*
 * Abstract component for behaviours run as coroutines, given a source, candidate targets and an
 * interrupt callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Interface;
using UnityEngine;

namespace Modules.Actions
{
	public abstract class BaseBehaviour : MonoBehaviour, IBaseBehaviour
	{
		public abstract IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt);
	}
}

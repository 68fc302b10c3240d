/*
 * Applies one status either to the source alone or to every available target, waiting for each
 * application in turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Effect;
using UnityEngine;

namespace Modules.Actions
{
	public class ApplyStatusBehaviour : BaseBehaviour
	{
		[SerializeField] private EBaseEffectTarget entity;
		[IdFromDatabase(typeof(StatusDataId))]
		[SerializeField] private StatusDataId statusDataId;

        public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
		{
			// Any setting other than Source uses the caller's list as given.
			List<IEntity> targets = entity == EBaseEffectTarget.Source ? new List<IEntity> { source } : availableTargets;

			foreach (IEntity target in targets)
			{
				if (target != null && !target.IsDead())
				{
					yield return target.ReceiveStatus(statusDataId, source, -1);
				}

				// One frame is yielded per entry, including null or dead ones that are skipped.
				yield return null;
			}
		}
    }
}

/*
 * Restores healingQty health to the acting entity itself, passing it as both receiver and source;
 * a null or dead source gets nothing.
 */
using Core.Interface;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;

namespace Modules.Actions
{
    public class PerformHealingOnSource : BaseBehaviour
    {
        [SerializeField]
        int healingQty;

        public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
        {
            if (source != null && !source.IsDead())
            {
                source.RestorHealth(healingQty, source);
            }
            yield return null;
        }
    }
}

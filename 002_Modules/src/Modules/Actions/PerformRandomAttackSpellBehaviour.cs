/*
 * DoBehaviour waits one frame and does nothing else, ignoring its source, targets and interrupt
 * callback.
 */
using Modules.AttackSpell;
using UnityEngine;
using Core.DataTypes;
using System.Collections.Generic;
using Core.Interface;
using System.Collections;
using System;

namespace Modules.Actions
{
    public class PerformRandomAttackSpellBehaviour  : BaseBehaviour
    {
        public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
        {
            yield return null;
        }
    }
}

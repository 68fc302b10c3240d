/*
 * When the source is a TrapEntity, appends its Trigerrer to the targets and keeps the existing
 * entries; the condition always passes.
 */
using System.Collections.Generic;
using Core.Enum;
using Core.Interface;
using Modules.Traps;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class TrapTrigerrer : BaseBehaviourCondition
    {
        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            if (source is TrapEntity)
            {
                targets.Add(((TrapEntity)source).Trigerrer);
            }
            return true;
        }
    }
}

/*
 * Behaviour whose routine yields a single frame and then finishes, leaving the source, the targets
 * and the interrupt callback untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Interface;
using UnityEngine;

namespace Modules.Actions
{
    public class ResetTrapBehaviour : BaseBehaviour
    {
     
        public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
        {
            yield return null;
        }
    }
}

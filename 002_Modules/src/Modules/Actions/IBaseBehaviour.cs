/*
 * A behaviour returned as an IEnumerator for the caller to step, given a source, candidate targets
 * and an interrupt callback.
 */
using Core.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Actions
{
    public interface IBaseBehaviour
    {
        IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt);
    }
}

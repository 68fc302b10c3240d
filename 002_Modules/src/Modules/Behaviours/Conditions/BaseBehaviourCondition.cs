/*
 * Abstract Unity component for conditions: each one reads, and may rewrite, the shared targets
 * list and returns whether it holds.
 */
using System.Collections.Generic;
using Core.Interface;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public abstract class BaseBehaviourCondition : MonoBehaviour, IBaseBehaviourCondition
    {
        #region Public Methods

        public abstract bool ValidateCondition(IEntity source, List<IEntity> target);

        #endregion
    }
}

/*
 * A yes-or-no check of a source against a list of target entities.
 */
using Core.Interface;
using System.Collections.Generic;

namespace Modules.Behaviours.Conditions
{
    public interface IBaseBehaviourCondition
    {
        bool ValidateCondition(IEntity source, List<IEntity> target);
    }
}

/*
 * Pairs read-only lists of condition and behaviour base classes, with FindBehaviour answering yes
 * or no for a source and its targets.
 */
using Core.Interface;
using Modules.Actions;
using Modules.Behaviours.Conditions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Modules.Behaviours
{
    public interface IConditionalBehaviour
    {
        bool FindBehaviour(IEntity source, List<IEntity> target);

        ReadOnlyCollection<BaseBehaviourCondition> Conditions { get; }
        ReadOnlyCollection<BaseBehaviour> Behaviours { get; }
    }
}

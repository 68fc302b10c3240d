/*
 * Pairs an ordered list of conditions with the behaviours they guard, and exposes both as
 * read-only views.
 */
using System.Collections.Generic;
using Core.Interface;
using Modules.Actions;
using Modules.Behaviours.Conditions;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Modules.Behaviours
{
    public class ConditionalBehaviour : MonoBehaviour, IConditionalBehaviour
    {
        #region Serialized Fields

        [SerializeField] protected List<BaseBehaviourCondition> conditions;

        [SerializeField] protected List<BaseBehaviour> behaviours;

        #endregion

        #region Public Properties

        public System.Collections.ObjectModel.ReadOnlyCollection<BaseBehaviourCondition> Conditions
        {
            // Each get wraps the live list in a new read-only view instead of copying it.
            get { return new System.Collections.ObjectModel.ReadOnlyCollection<BaseBehaviourCondition>(conditions); }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<BaseBehaviour> Behaviours 
        {
            get { return new System.Collections.ObjectModel.ReadOnlyCollection<BaseBehaviour>(behaviours); }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Conditions run in list order against one shared targets list and stop at the first
        /// false. Many of them clear, fill or filter that list, so later conditions see what
        /// earlier ones left. An empty condition list returns true.
        /// </summary>
        public bool FindBehaviour(IEntity source, List<IEntity> targets)
        {
            foreach (BaseBehaviourCondition condition in conditions)
                if (!condition.ValidateCondition(source, targets))
                    return false;
            return true;
        }

        #endregion
    }
}

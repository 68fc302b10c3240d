/*
 * Base for one difficulty-specific version of an objective. It holds a difficulty bit mask, rules
 * and special events to activate on completion, and a description localization id. Subclasses must
 * supply the completion and progress events and the completion check. The progression members here
 * report zero and ignore writes until a subclass such as ProgressionObjective overrides them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Enum;
using I2.Loc;
using Modules.Board;
using UnityEngine;

namespace Modules.Quest
{
    public abstract class ObjectivePerDifficulty : MonoBehaviour, IObjectivePerDifficulty
    {
        /// <summary>
        /// This is a bit mask so that one variant can cover several difficulties, and
        /// Objective.GetObjectiveByDifficulty tests it.
        /// </summary>
        [SerializeField, BitMask(typeof(EDifficulty))]
        protected EDifficulty difficulty;
        [SerializeField]
        private List<RulePerDifficulty> ruleToActivateAtCompletion;
        [SerializeField]
        private List<QuestSpecialEvent> eventToActivateAtCompletion;
        [SerializeField]
        protected String descriptionLocId;

        public EDifficulty Difficulty { get { return difficulty; } }
        public string DescriptionLocId { get { return descriptionLocId; } }
        public virtual string Description
        {
            get
            {
                // The term is looked up through I2 Localization on every read, and subclasses
                // format the returned text further.
                var localizedString = LocalizationManager.GetTermTranslation(descriptionLocId);
                return localizedString;
            }
        }
        public ReadOnlyCollection<RulePerDifficulty> RuleToActivateAtCompletion { get {
            // Wraps the serialized list without copying it, so callers see later changes but
            // cannot add or remove entries.
            return new ReadOnlyCollection<RulePerDifficulty>(ruleToActivateAtCompletion);
        } }
        public ReadOnlyCollection<QuestSpecialEvent> EventToActivateAtCompletion { get {
            return new ReadOnlyCollection<QuestSpecialEvent>(eventToActivateAtCompletion);
        } }
        public virtual int MaxProgression { get { return 0; } }
        /// <summary>
        /// The setter does nothing at this level, so increments on a variant that does not override
        /// it are lost.
        /// </summary>
        public virtual int CurrentProgression { get { return 0; } set{}  }
        public abstract event Action OnObjectiveComplete;
        public abstract event Action OnUpdateProgression;
        public abstract void ValidateCompletion();
    }
}

/*
 * Quest definition component set in the inspector. It holds ids, localization ids for title,
 * description and narrative texts, and arrays of prerequisites, recommendations, objectives,
 * narratives, victory and defeat conditions and rewards, plus an adventure setup and a scaling
 * multiplier. Collection properties wrap the backing arrays or list in read-only views, so callers
 * cannot swap entries. QuestObjectiveLoc pairs an objective localization id with one difficulty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Enum;
using Modules.Reward;
using UnityEngine;

namespace Modules.Quest
{
    public class QuestData : MonoBehaviour
    {
        [SerializeField]
        private bool storyArc;

        [SerializeField] 
        private QuestId questId;
        /// <summary>
        /// This is kept separately from questId and is exposed as AnalyticId.
        /// </summary>
        [SerializeField]
        private string analyticId;

        [SerializeField, LocId]
        private string titleLocId;
        [SerializeField, LocId]
        private string descriptionLocId;
        [SerializeField, LocId]
        private string objectiveLocId;
        [SerializeField, LocId]
        private string narrativeIntroLocId;
        [SerializeField, LocId]
        private string narrativeOutroVictoryLocId;
        [SerializeField, LocId]
        private string narrativeOutroDefeatLocId;
        /// <summary>
        /// Holds one entry per objective text, each tied to a difficulty through QuestObjectiveLoc.
        /// </summary>
        [SerializeField]
        private List<QuestObjectiveLoc> objectivesLoc;

        /// <summary>
        /// A base-type array, so it can hold any subclass component, such as
        /// PlayerLevelPrerequisite or QuestCompletePrerequisite.
        /// </summary>
        [SerializeField]
        private Prerequisite[] prerequisites;
        [SerializeField]
        private Recommendation[] recommendations;

        /// <summary>
        /// Each Objective carries its own list of per-difficulty variants.
        /// </summary>
        [SerializeField] 
        private Objective[] objectives;
        

        /// <summary>
        /// A single setup object that the AdventureSetup property returns directly, with no
        /// wrapper.
        /// </summary>
        [SerializeField]
        private AdventureSetup adventureSetup;

        [SerializeField]
        private Narrative[] narratives;
        
        /// <summary>
        /// Abstract base types, filled with subclass components such as
        /// ObjectiveCompleteVictoryCondition or HeroDeadDefeatCondition.
        /// </summary>
        [SerializeField]
        private VictoryCondition[] victoryConditions;
        [SerializeField]
        private DefeatCondition[] defeatConditions;

        [SerializeField]
        private QuestReward[] rewards; 

        /// <summary>
        /// Stored as set in the inspector and exposed unchanged through ScalingMultiplier.
        /// </summary>
        [SerializeField]
        private int scalingMultiplier;

        public bool StoryArc
        {
            get { return storyArc; }
        }
        public QuestId QuestId
        {
            get { return questId; }
        }

        public string AnalyticId
        {
            get { return analyticId; }
        }

        public string TitleLocId
        {
            get { return titleLocId; }
        }

        public string DescriptionLocId
        {
            get { return descriptionLocId; }
        }

        public string NarrativeIntroLocId
        {
            get { return narrativeIntroLocId; }
        }

        public string NarrativeOutroVictoryLocId
        {
            get { return narrativeOutroVictoryLocId; }
        }

        public string NarrativeOutroDefeatLocId
        {
            get { return narrativeOutroDefeatLocId; }
        }

        

        public ReadOnlyCollection<Prerequisite> Prerequisites
        {
            get
            {
                // ReadOnlyCollection wraps the array without copying it, and its constructor
                // throws ArgumentNullException if the array is null.
                return new ReadOnlyCollection<Prerequisite>(prerequisites);
            }
        }

        public ReadOnlyCollection<Recommendation> Recommendations
        {
            get
            {
                return new ReadOnlyCollection<Recommendation>(recommendations);
            }
        }

        public ReadOnlyCollection<Objective> Objectives
        {
            get
            {
                // A new wrapper is created on each read, but every wrapper views the same array.
                return new ReadOnlyCollection<Objective>(objectives);
            }
        }
        
        public AdventureSetup AdventureSetup
        {
            get
            {
                return adventureSetup;
            }
        }

        public ReadOnlyCollection<Narrative> Narratives
        {
            get
            {
                return new ReadOnlyCollection<Narrative>(narratives);
            }
        }

        public ReadOnlyCollection<VictoryCondition> VictoryConditions
        {
            get
            {
                return new ReadOnlyCollection<VictoryCondition>(victoryConditions);
            }
        }

        public ReadOnlyCollection<DefeatCondition> DefeatConditions
        {
            get
            {
                return new ReadOnlyCollection<DefeatCondition>(defeatConditions);
            }
        }

        public ReadOnlyCollection<QuestReward> Rewards
        {
            get
            {
                return new ReadOnlyCollection<QuestReward>(rewards);
            }
        }

        public ReadOnlyCollection<QuestObjectiveLoc> ObjectivesLoc
        {
            get
            {
                // Wraps the serialized list, so entries added to the list later show through this
                // view.
                return new ReadOnlyCollection<QuestObjectiveLoc>(objectivesLoc);
            }
        }

        public int ScalingMultiplier
        {
            get { return scalingMultiplier; }
        }
    }
    
   
    
    /// <summary>
    /// Marked serializable so that entries are edited inline within the quest's objectivesLoc list.
    /// </summary>
    [Serializable]
    public class QuestObjectiveLoc
    {

        [SerializeField, LocId]
        private string objectiveLocId;

        /// <summary>
        /// Unlike the difficulty in ObjectivePerDifficulty, this field carries no BitMask
        /// attribute.
        /// </summary>
        [SerializeField]
        private EDifficulty difficulty;

        public string ObjectiveLocId {
            get { return objectiveLocId; }
        
        }

        public EDifficulty Difficulty
        {
            get { return difficulty;}
        }
    }
}

/*
 * Describes the quest graph as serialized asset data. Each entry names a quest and the quests it
 * requires, and the config also holds the ids of the final and tutorial quests. QuestProgression
 * turns the entry list into a map from quest to requisites. ProgressionModule reads it for the
 * quest list and the overall progression score.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.DataTypes;

namespace Modules.Progression
{
    public class QuestGraphConfig : ScriptableObject
    {
        [SerializeField]
        private List<QuestGraphEntry> questGraph;

        [SerializeField]
        [IdFromDatabase(typeof(QuestId))]
        private QuestId finalQuestId;

        [SerializeField]
        [IdFromDatabase(typeof(QuestId))]
        private QuestId tutorialQuestId;

        /// <summary>
        /// Returns the live serialized list, not a copy, so a caller that edits it changes the
        /// asset's data.
        /// </summary>
        public List<QuestGraphEntry> QuestGraph
        {
            get
            {
                return questGraph;
            }
        }

        public QuestId FinalQuestId { 
            get { return finalQuestId; } 
        }

        public QuestId TutorialQuestId { 
            get { return tutorialQuestId; } 
        }
    }

    [System.Serializable]
    public class QuestGraphEntry
    {
        [System.Serializable]
        public class QuestIdWrapper
        {
            [SerializeField]
            [IdFromDatabase(typeof(QuestId))]
            private QuestId id;

            public QuestId Id
            {
                get
                {
                    return id;
                }
            }
        }

        [SerializeField]
        [IdFromDatabase(typeof(QuestId))]
        private QuestId quest;

        [SerializeField]
        private List<QuestIdWrapper> requisites;

        public QuestId Quest
        {
            get
            {
                return quest;
            }
        }

        /// <summary>
        /// An empty list means the quest has no prerequisites, and QuestProgression.IsQuestUnlocked
        /// treats it as unlocked.
        /// </summary>
        public List<QuestIdWrapper> Requisites
        {
            get
            {
                return requisites;
            }
        }
    }
}

/*
 * Serialized form of QuestProgression's state inside a slot save. SaveProgression flattens the
 * live dictionary into a list of id and snapshot pairs, stores the last quest date as whole
 * seconds since the Unix epoch, and calls DataHasChanged. LoadProgression rebuilds a new
 * dictionary of fresh entries from that list, and the getters expose the other fields. Unity's
 * serializer does not store dictionaries, hence the list form.
 */
using Core.DataTypes;
using Core.Enum;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Progression
{
    [Serializable]
    public class QuestProgressionSave : SaveData
    {
        [SerializeField]
        private QuestId lastQuest;
        
        [SerializeField]
        private int nbQuestCompleted;

        /// <summary>
        /// Whole seconds since the epoch. A value of 0, as on a fresh save, reads back as the epoch
        /// instant itself.
        /// </summary>
        [SerializeField]
        private int lastQuestDateEpoch;

        [SerializeField]
        private bool introScreenShown;

        [SerializeField]
        private bool outroScreenShownNormal;

        [SerializeField]
        private bool outroScreenShownHard;
        
        [SerializeField]
        private bool outroScreenShownHorrific;

        [SerializeField]
        private List<QuestProgressionSaveItem> progressionsSave = new List<QuestProgressionSaveItem>();

        #region Accessor
        public QuestId LastQuest
        {
            get
            {
                return lastQuest;
            }
        }
        
        public int NbQuestCompleted
        {
            get
            {
                return nbQuestCompleted;
            }
        }

        public DateTime LastQuestDate
        {
            get
            {
                // Rebuilt as a UTC DateTime, e.g. a stored 3600 yields one hour after the epoch.
                return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(lastQuestDateEpoch);
            }
        }

        public bool IntroScreenShown
        {
            get
            {
                return introScreenShown;
            }
        }
        
        public bool OutroScreenShownNormal
        {
            get
            {
                return outroScreenShownNormal;
            }
        }
        
        public bool OutroScreenShownHard
        {
            get
            {
                return outroScreenShownHard;
            }
        }
        
        public bool OutroScreenShownHorrific
        {
            get
            {
                return outroScreenShownHorrific;
            }
        }
        #endregion

        public void SaveProgression(QuestId lastQuest, DateTime lastQuestDate, Dictionary<QuestId, QuestProgressionEntry> progressions, bool introScreenShown, bool outroScreenShownNormal, bool outroScreenShownHard, bool outroScreenShownHorrific, int nbQuestCompleted)
        {
            var unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The cast truncates TotalSeconds, e.g. 3600.8 stores 3600, so the reloaded time can
            // be up to a second earlier.
            this.lastQuestDateEpoch = (int)(lastQuestDate - unixEpoch).TotalSeconds;
            this.lastQuest = lastQuest;
            this.introScreenShown = introScreenShown;
            this.outroScreenShownNormal = outroScreenShownNormal;
            this.outroScreenShownHard = outroScreenShownHard;
            this.outroScreenShownHorrific = outroScreenShownHorrific;
            this.nbQuestCompleted = nbQuestCompleted;
            // Cleared first so the list mirrors the dictionary exactly, and quests no longer in
            // the dictionary drop out of the save.
            progressionsSave.Clear();
            foreach (var entry in progressions)
            {
                var questId = entry.Key;
                var save = new QuestProgressionEntrySave(entry.Value);
                progressionsSave.Add(new QuestProgressionSaveItem(questId, save));
            }
            DataHasChanged();
        }

        public Dictionary<QuestId, QuestProgressionEntry> LoadProgression()
        {
            // Capacity is preset to the item count. Add throws ArgumentException if the list holds
            // the same quest id twice.
            var dictionary = new Dictionary<QuestId, QuestProgressionEntry>(progressionsSave.Count);
            foreach (var entry in progressionsSave)
            {
                var save = entry.Progression;
                // Each call builds new entries, so callers get a map they can change without
                // altering the saved list.
                var questProgressionEntry = new QuestProgressionEntry(save.BestDifficulty, save.BestTime, save.BestKillCount, save.BestTileExplored);
                dictionary.Add(entry.QuestId, questProgressionEntry);
            }
            return dictionary;
        }
    }

    [Serializable]
    public class QuestProgressionSaveItem
    {
        [SerializeField]
        private QuestId questId;

        [SerializeField]
        private QuestProgressionEntrySave progression;

        #region Accessor
        public QuestId QuestId
        {
            get
            {
                return questId;
            }
        }

        public QuestProgressionEntrySave Progression
        {
            get
            {
                return progression;
            }
        }
        #endregion

        public QuestProgressionSaveItem(QuestId questId, QuestProgressionEntrySave progression)
        {
            this.questId = questId;
            this.progression = progression;
        }
    }
}

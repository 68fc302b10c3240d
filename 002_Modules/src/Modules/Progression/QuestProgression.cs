/*
 * Holds the player's best result per quest plus bookkeeping: the last quest, the completion count
 * and time, and which intro and outro screens were seen. The constructor indexes the quest graph
 * by quest. RegisterNewProgression merges a finished run into that quest's entry, and
 * IsQuestUnlocked checks requisites against those entries. State is written through the selected
 * slot's QuestProgressionSave and replaced wholesale when a slot is loaded.
 */
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Modules.Progression
{
    public class QuestProgression : IQuestProgression
    {
        /// <summary>
        /// Entries appear lazily, through CheckIfEntryExist or a slot load, so a missing key means
        /// the quest was never registered or read.
        /// </summary>
        private Dictionary<QuestId, QuestProgressionEntry> questProgressions = new Dictionary<QuestId, QuestProgressionEntry>();
        private QuestId lastQuest;
        private int nbQuestCompleted;
        private DateTime lastQuestDate;
        private bool animateLastQuestNode;
        private Dictionary<QuestId, List<QuestGraphEntry.QuestIdWrapper>> questGraph = new Dictionary<QuestId, List<QuestGraphEntry.QuestIdWrapper>>();
        private bool introScreenShown;
        private bool outroScreenShownNormal;
        private bool outroScreenShownHard;
        private bool outroScreenShownHorrific;

        public QuestProgression(QuestGraphConfig graph)
        {
            // ToDictionary throws if the graph lists the same quest twice.
            questGraph = graph.QuestGraph.ToDictionary(e => e.Quest, e => e.Requisites); ;
        }

        #region Accessor
        public int NbQuestCompleted
        {
            get
            {
                return nbQuestCompleted;
            }
        }

        public QuestId LastQuest
        {
            get
            {
                return lastQuest;
            }
        }

        public DateTime LastQuestDate
        {
            get
            {
                return lastQuestDate;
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

        public bool AnimateLastQuestNode
        {
            get
            {
                return animateLastQuestNode;
            }
            set
            {
                animateLastQuestNode = value;
            }
        }
        #endregion

        public void RegisterNewProgression(QuestId id, QuestProgressionInfo info)
        {
            CheckIfEntryExist(id);
            // The snapshot is taken before merging, so PreviousProgression holds the state before
            // this run and can be compared with the new best.
            PreviousProgression = questProgressions[id].GetInfo();
            // A BestDifficulty of None before the merge marks a first completion, which raises the
            // flag for animating the quest node.
            if (questProgressions[id].BestDifficulty == EDifficulty.None)
                animateLastQuestNode = true;
            questProgressions[id].RegisterNewProgression(info);
            lastQuest = id;
            // Counts every registration, including replays of a quest that was already completed.
            nbQuestCompleted++;
            lastQuestDate = DateTime.Now;
        }

        public void RegisterIntroScreenShown()
        {
            introScreenShown = true;
            // Persisted at once, so the flag survives a restart without waiting for a module-wide
            // save.
            SaveProgression();
        }

        public bool IsIntroScreenShown()
        {
            return introScreenShown;
        }

        public void RegisterOutroScreenShown(EDifficulty difficulty)
        {
            switch (difficulty)
            {
                case EDifficulty.Normal:
                    outroScreenShownNormal = true;
                    break;
                case EDifficulty.Hard:
                    outroScreenShownHard = true;
                    break;
                case EDifficulty.Horrific:
                    outroScreenShownHorrific = true;
                    break;
            }
            SaveProgression();
        }
        
        public bool IsOutroScreenShown(EDifficulty difficulty)
        {
            switch (difficulty)
            {
                case EDifficulty.Normal:
                    return outroScreenShownNormal;
                case EDifficulty.Hard:
                    return outroScreenShownHard;
                case EDifficulty.Horrific:
                    return outroScreenShownHorrific;
            }
            // Any difficulty outside the three listed reads as not shown.
            return false;
        }

        public QuestProgressionInfo PreviousProgression { get; private set; }

        public QuestProgressionInfo GetProgression(QuestId id)
        {
            // Reading also creates an empty entry for an unknown quest, and later saves will
            // include it.
            CheckIfEntryExist(id);
            return questProgressions[id].GetInfo();
        }

        private void CheckIfEntryExist(QuestId id)
        {
            if (!questProgressions.ContainsKey(id))
            {
                questProgressions.Add(id, new QuestProgressionEntry());
            }
        }

        public bool IsQuestUnlocked(QuestId id)
        {
            // Throws KeyNotFoundException for a quest that is not in the graph. With no
            // requisites, All returns true and the quest is unlocked. Otherwise each requisite
            // needs an entry whose BestDifficulty is not None. Example: a quest requiring A and B,
            // with A done on Normal and B never played, returns false.
            var requisites = questGraph[id];
            return requisites.All(requisite => questProgressions.ContainsKey(requisite.Id) && questProgressions[requisite.Id].BestDifficulty != EDifficulty.None);
        }

        public void SaveProgression()
        {
            var saveModule = GameEngine.Module<ISaveModule>();
            var slotSave = saveModule.GetSelectedSlotSave();
            // Without a selected slot nothing is written into a save, but the slot write is still
            // requested.
            if (slotSave != null)
            {
                slotSave.QuestProgressionSave.SaveProgression(LastQuest, LastQuestDate, questProgressions, IntroScreenShown, OutroScreenShownNormal, OutroScreenShownHard, OutroScreenShownHorrific, NbQuestCompleted);
            }
            saveModule.SaveSelectedSlotSave();
        }

        public void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave)
        {
            // Replaces the whole map with fresh entries from the slot, so anything unsaved from
            // the previous slot is dropped.
            questProgressions = slotSave.QuestProgressionSave.LoadProgression();
            lastQuest = slotSave.QuestProgressionSave.LastQuest;
            nbQuestCompleted = slotSave.QuestProgressionSave.NbQuestCompleted;
            lastQuestDate = slotSave.QuestProgressionSave.LastQuestDate;
            introScreenShown = slotSave.QuestProgressionSave.IntroScreenShown;
            outroScreenShownNormal = slotSave.QuestProgressionSave.OutroScreenShownNormal;
            outroScreenShownHard = slotSave.QuestProgressionSave.OutroScreenShownHard;
            outroScreenShownHorrific = slotSave.QuestProgressionSave.OutroScreenShownHorrific;
        }
    }
}

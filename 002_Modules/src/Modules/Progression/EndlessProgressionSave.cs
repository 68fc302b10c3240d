/*
 * Converts the per-hero-count progression dictionary into a serializable list of hero-count and
 * entry pairs and back, since Unity's serializer does not store dictionaries. Saving rebuilds the
 * list from scratch and flags the save data as changed. Loading builds fresh entries from the
 * stored best values.
 */
using System.Collections.Generic;
using Core;
using Core.DataTypes;
using UnityEngine;

namespace Modules.Progression
{
    [System.Serializable]
    public class EndlessProgressionSave : SaveData
    {
        [SerializeField] private List<EndlessProgressionSaveItem> progressionsSave = new List<EndlessProgressionSaveItem>();

        public void SaveProgression(Dictionary<int, QuestProgressionEntry> progressions)
        {
            // Clearing first means hero counts missing from the dictionary disappear from the
            // save.
            progressionsSave.Clear();

            foreach (var entry in progressions)
            {
                var heroCount = entry.Key;
                
                var saveProgression = new QuestProgressionEntrySave(entry.Value);

                var saveItem = new EndlessProgressionSaveItem(heroCount, saveProgression);
                
                progressionsSave.Add(saveItem);
            }
            
            DataHasChanged();
        }

        public Dictionary<int, QuestProgressionEntry> LoadProgression()
        {
            Dictionary<int, QuestProgressionEntry> progressions =
                new Dictionary<int, QuestProgressionEntry>(progressionsSave.Count);

            foreach (var save in progressionsSave)
            {
                var saveProgression = save.Progression;

                // Only difficulty, time, kill count and tiles explored are read back from the
                // saved entry.
                var entry = new QuestProgressionEntry(saveProgression.BestDifficulty, saveProgression.BestTime,
                    saveProgression.BestKillCount, saveProgression.BestTileExplored);
                
                // A hero count stored twice makes Dictionary.Add throw ArgumentException.
                progressions.Add(save.HeroCount, entry);
            }

            return progressions;
        }
    }

    /// <summary>
    /// One list row, pairing a hero count with its saved entry.
    /// </summary>
    [System.Serializable]
    public class EndlessProgressionSaveItem
    {
        [SerializeField] private int heroCount;
        [SerializeField] private QuestProgressionEntrySave progression;

        public EndlessProgressionSaveItem(int heroCount, QuestProgressionEntrySave progression)
        {
            this.heroCount = heroCount;
            this.progression = progression;
        }

        public int HeroCount => heroCount;

        public QuestProgressionEntrySave Progression => progression;
    }
}

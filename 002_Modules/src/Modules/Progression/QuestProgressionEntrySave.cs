/*
 * Serializable snapshot of one quest's bests, with private fields marked for Unity serialization
 * and read-only getters. QuestProgressionSave builds it from a live QuestProgressionEntry when
 * saving and reads it back through the getters when loading.
 */
using Core.Enum;
using System;
using UnityEngine;

namespace Modules.Progression
{
    [Serializable]
    public class QuestProgressionEntrySave
    {
        [SerializeField]
        private EDifficulty bestDifficulty;

        /// <summary>
        /// Holds float.MaxValue for a quest that has an entry but no recorded time, since the
        /// entry's default carries through.
        /// </summary>
        [SerializeField]
        private float bestTime;

        [SerializeField]
        private int bestKillCount;

        [SerializeField]
        private int bestTileExplored;

        #region Accessor
        public EDifficulty BestDifficulty
        {
            get
            {
                return bestDifficulty;
            }
        }

        public float BestTime
        {
            get
            {
                return bestTime;
            }
        }

        public int BestKillCount
        {
            get
            {
                return bestKillCount;
            }
        }

        public int BestTileExplored
        {
            get
            {
                return bestTileExplored;
            }
        }
        #endregion

        public QuestProgressionEntrySave(EDifficulty bestDifficulty, float bestTime, int bestKillCount, int bestTileExplored)
        {
            this.bestDifficulty = bestDifficulty;
            this.bestTime = bestTime;
            this.bestKillCount = bestKillCount;
            this.bestTileExplored = bestTileExplored;
        }

        /// <summary>
        /// Copies the four values, so later merges into the entry do not change this snapshot.
        /// </summary>
        public QuestProgressionEntrySave(QuestProgressionEntry entry)
        {
            this.bestDifficulty = entry.BestDifficulty;
            this.bestTime = entry.BestTime;
            this.bestKillCount = entry.BestKillCount;
            this.bestTileExplored = entry.BestTileExplored;
        }
    }
}

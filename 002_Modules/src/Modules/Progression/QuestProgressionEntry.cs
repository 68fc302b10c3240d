/*
 * Keeps the best results for one quest and merges each new run into them field by field. The
 * stored difficulty, time, kills and tiles may therefore come from different runs. GetInfo hands
 * out a separate copy of the current bests.
 */
using Core.Enum;
using UnityEngine;

namespace Modules.Progression
{
    public class QuestProgressionEntry
    {
        public QuestProgressionEntry()
        {
            BestDifficulty = EDifficulty.None;
            // Starts at the largest float, so the first real time always wins the Min in
            // RegisterNewProgression.
            BestTime = float.MaxValue;
            BestKillCount = 0;
            BestTileExplored = 0;
        }

        public QuestProgressionEntry(EDifficulty bestDifficulty, float bestTime, int bestKillCount, int bestTileExplored)
        {
            BestDifficulty = bestDifficulty;
            BestTime = bestTime;
            BestKillCount = bestKillCount;
            BestTileExplored = bestTileExplored;
        }

        #region Accessor
        public EDifficulty BestDifficulty
        {
            get;
            private set;
        }

        public float BestTime
        {
            get;
            private set;
        }

        public int BestKillCount
        {
            get;
            private set;
        }

        public int BestTileExplored
        {
            get;
            private set;
        }
        #endregion

        public void RegisterNewProgression(QuestProgressionInfo info)
        {
            // The enums are compared by their underlying int, so the higher-valued difficulty is
            // kept. Example: stored Hard with 120 s and 10 kills, merged with a Normal run of 95 s
            // and 7 kills, leaves Hard, 95 s and 10 kills.
            BestDifficulty = (EDifficulty)Mathf.Max((int)info.BestDifficulty, (int)BestDifficulty);
            BestTime = Mathf.Min(info.BestTime, BestTime);
            BestKillCount = Mathf.Max(info.BestKillCount, BestKillCount);
            BestTileExplored = Mathf.Max(info.BestTileExplored, BestTileExplored);
        }

        public QuestProgressionInfo GetInfo()
        {
            return new QuestProgressionInfo(BestDifficulty, BestTime, BestKillCount, BestTileExplored);
        }
    }
}

/*
 * Immutable carrier of one quest's four best values, created by QuestProgressionEntry.GetInfo. The
 * values are copied in at construction, so a held instance such as
 * QuestProgression.PreviousProgression keeps the state from the moment it was taken while the
 * entry goes on merging runs.
 */
using Core.Enum;

namespace Modules.Progression
{
    public class QuestProgressionInfo
    {
        private EDifficulty bestDifficulty;
        private float bestTime;
        private int bestKillCount;
        private int bestTileExplored;

        public QuestProgressionInfo(EDifficulty bestDifficulty, float bestTime, int bestKillCount, int bestTileExplored)
        {
            this.bestDifficulty = bestDifficulty;
            this.bestTime = bestTime;
            this.bestKillCount = bestKillCount;
            this.bestTileExplored = bestTileExplored;
        }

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
    }
}

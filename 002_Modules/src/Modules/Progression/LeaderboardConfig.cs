/*
 * Inspector row naming a Steam leaderboard by id. EndlessProgression picks the row whose hero
 * count and leaderboard type both match a submission.
 */
using UnityEngine;

namespace Modules.Progression
{
    [System.Serializable]
    public class LeaderboardConfig
    {
        public enum LeaderboardType
        {
            Exploration,
            KillCount
        }

        [SerializeField] private string id = default;
        [SerializeField] private int heroCount = default;
        [SerializeField] private LeaderboardType type = default;
        
        public string Id => id;
        public int HeroCount => heroCount;
        public LeaderboardType Type => type;
    }
}

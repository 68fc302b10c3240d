/*
 * Asset holding the progression module's settings: the player config, the difficulty and
 * leaderboard lists, and the quest graph. They are edited in the Unity inspector through
 * serialized private fields and read through getters.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Modules.Progression
{
    public class ProgressionModuleConfig : ScriptableObject
    {
        [SerializeField]
        private PlayerProgressionConfig playerConfig;

        [SerializeField]
        private List<DifficultyConfig> difficulties;

        [SerializeField]
        private List<LeaderboardConfig> leaderboards;

        [SerializeField]
        private QuestGraphConfig questGraphConfig;

        public PlayerProgressionConfig PlayerConfig
        {
            get
            {
                return playerConfig;
            }
        }

        /// <summary>
        /// Each read wraps the serialized list in a new read-only view. Callers cannot add or
        /// remove entries, but later changes to the underlying list still show through.
        /// </summary>
        public ReadOnlyCollection<DifficultyConfig> Difficulties
        {
            get
            {
                return new ReadOnlyCollection<DifficultyConfig>(difficulties);
            }
        }

        public ReadOnlyCollection<LeaderboardConfig> Leaderboards
        {
            get
            {
                return new ReadOnlyCollection<LeaderboardConfig>(leaderboards);
            }
        }

        /// <summary>
        /// The graph object is returned as is, so every caller shares the same instance.
        /// </summary>
        public QuestGraphConfig GraphConfig
        {
            get
            {
                return questGraphConfig;
            }
        }
    }
}

// Stand-in for the Steamworks.NET SteamUserStats (Steam, a store and sign-in service, is not
// rebuilt): achievements and leaderboard scores of the signed-in user are kept in memory.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly HashSet<string> achievements = new HashSet<string>();
        /// <summary>
        /// Leaderboard names; a leaderboard's handle is its index plus one.
        /// </summary>
        private static readonly List<string> leaderboards = new List<string>();
        /// <summary>
        /// Best score of each user, per leaderboard handle.
        /// </summary>
        private static readonly Dictionary<ulong, Dictionary<ulong, int>> scores = new Dictionary<ulong, Dictionary<ulong, int>>();

        /// <summary>
        /// Fails (false) when Steam is not initialized.
        /// </summary>
        public static bool SetAchievement(string pchName)
        {
            if (!SteamManager.Initialized)
                return false;

            achievements.Add(pchName);
            return true;
        }

        /// <summary>
        /// What the game unlocked; fails (false) when Steam is not initialized.
        /// </summary>
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = SteamManager.Initialized && achievements.Contains(pchName);
            return SteamManager.Initialized;
        }

        public static bool StoreStats()
        {
            return SteamManager.Initialized;
        }

        /// <summary>
        /// There are no stats besides achievements, so bAchievementsToo false changes nothing.
        /// </summary>
        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (!SteamManager.Initialized)
                return false;

            if (bAchievementsToo)
                achievements.Clear();
            return true;
        }

        /// <summary>
        /// Every name is found: the leaderboard is made on its first find.
        /// </summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            if (!SteamManager.Initialized)
                return new SteamAPICall_t(0);

            int index = leaderboards.IndexOf(pchLeaderboardName);
            if (index < 0)
            {
                leaderboards.Add(pchLeaderboardName);
                index = leaderboards.Count - 1;
            }

            var result = new LeaderboardFindResult_t
            {
                m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)index + 1),
                m_bLeaderboardFound = 1
            };
            return SteamAPI.Answer(result);
        }

        /// <summary>
        /// KeepBest (the only method) stores the score only when it beats the user's best; the
        /// answer carries the best score and the user's rank among all scores of the leaderboard.
        /// An unknown leaderboard answers m_bSuccess 0.
        /// </summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            if (!SteamManager.Initialized)
                return new SteamAPICall_t(0);

            ulong handle = hSteamLeaderboard.m_SteamLeaderboard;
            var result = new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = hSteamLeaderboard };
            if (handle == 0 || handle > (ulong)leaderboards.Count)
                return SteamAPI.Answer(result);

            Dictionary<ulong, int> board;
            if (!scores.TryGetValue(handle, out board))
            {
                board = new Dictionary<ulong, int>();
                scores[handle] = board;
            }

            int best;
            bool changed = !board.TryGetValue(SteamManager.SteamId, out best) || nScore > best;
            if (changed)
                board[SteamManager.SteamId] = nScore;

            int score = board[SteamManager.SteamId];
            int rank = 1;
            foreach (int other in board.Values)
            {
                if (other > score)
                    rank++;
            }

            result.m_bSuccess = 1;
            result.m_nScore = score;
            result.m_bScoreChanged = (byte)(changed ? 1 : 0);
            result.m_nGlobalRankNew = rank;
            return SteamAPI.Answer(result);
        }

        internal static void Clear()
        {
            achievements.Clear();
            leaderboards.Clear();
            scores.Clear();
        }
    }
}

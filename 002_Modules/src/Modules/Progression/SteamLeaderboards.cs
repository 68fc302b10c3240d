/*
 * Uploads one score to a Steam leaderboard in two asynchronous steps. UpdateScore first requests
 * the leaderboard by name and waits frame by frame until the find callback stores its handle. It
 * then uploads with the keep-best method, so a lower score does not replace a higher one.
 */
using System.Collections;
using Steamworks;
using UnityEngine;

namespace Modules.Progression
{
    public class SteamLeaderboards
    {
        public SteamLeaderboards()
        {
        }

        private const ELeaderboardUploadScoreMethod leaderboardMethod = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;

        private SteamLeaderboard_t currentLeaderboard;
        private bool initialized = false;
        private bool fail = false;
        /// <summary>
        /// Held as fields so the pending Steam calls keep their result handlers while the coroutine
        /// waits.
        /// </summary>
        private CallResult<LeaderboardFindResult_t> findResult = new CallResult<LeaderboardFindResult_t>();
        private CallResult<LeaderboardScoreUploaded_t> uploadResult = new CallResult<LeaderboardScoreUploaded_t>();

        public IEnumerator UpdateScore(string id, int score)
        {
            Init(id);

            // The loop ends only when the find callback sets initialized. The fail check runs
            // after each one-frame wait.
            while (!initialized)
            {
            
                yield return null;

                if (fail)
                {
                    yield break;
                }
            }

            // No extra details are attached to the score, given as null with a count of 0.
            var call = SteamUserStats.UploadLeaderboardScore(currentLeaderboard, leaderboardMethod, score, null, 0);

         
            uploadResult.Set(call, OnLeaderboardUploadResult);
        }

        private void Init(string id)
        {
            var call = SteamUserStats.FindLeaderboard(id);
            findResult.Set(call, OnLeaderboardFindResult);
        }


        private void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool failure)
        {
            Debug.Log($"STEAM LEADERBOARDS: Found - {pCallback.m_bLeaderboardFound} leaderboardID - {pCallback.m_hSteamLeaderboard.m_SteamLeaderboard}");
            // Stores the returned handle and sets initialized, which releases the wait in
            // UpdateScore.
            currentLeaderboard = pCallback.m_hSteamLeaderboard;       
            initialized = true;
        }

        private void OnLeaderboardUploadResult(LeaderboardScoreUploaded_t pCallback, bool failure)
        {
            fail = true;
            Debug.Log( $"STEAM LEADERBOARDS: failure - {failure} Completed - {pCallback.m_bSuccess} NewScore: {pCallback.m_nGlobalRankNew} Score {pCallback.m_nScore} HasChanged - {pCallback.m_bScoreChanged}");
        }
    }
}

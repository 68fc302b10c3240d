/*
 * Module with no setup of its own: it passes its config path to BaseModule, and its initialization
 * just waits one frame.
 */
using System.Collections;
using Torrotor.Framework.AssetBundle;
using Core.Interface;

namespace Modules.Leaderboard
{
    public class LeaderboardModule : BaseModule, ILeaderboardModule
    {
        public LeaderboardModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
        {
        }


        protected override IEnumerator Initialize_Internal()
        {
            yield return null;
        }
    }
}

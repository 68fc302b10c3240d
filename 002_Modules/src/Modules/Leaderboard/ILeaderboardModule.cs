using System;

namespace Modules.Leaderboard
{
    /// <summary>
    /// The leaderboard module; it adds nothing to IBaseModule.
    /// </summary>
    public interface ILeaderboardModule : IBaseModule, IDisposable
    {
    }
}

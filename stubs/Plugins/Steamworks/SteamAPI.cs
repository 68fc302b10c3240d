// Stand-in for the Steamworks.NET SteamAPI and CallResult<T> (Steam, a store and sign-in service,
// is not rebuilt): an asynchronous call is answered in memory at once, and its CallResult hears
// of it on the next SteamAPI.RunCallbacks().
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static ulong lastCall;
        /// <summary>
        /// Answers of the calls made so far, by call handle, until a CallResult takes them.
        /// </summary>
        private static readonly Dictionary<ulong, object> answers = new Dictionary<ulong, object>();
        private static readonly List<ICallResult> waiting = new List<ICallResult>();

        /// <summary>
        /// Calls each CallResult whose call has been answered, once.
        /// </summary>
        public static void RunCallbacks()
        {
            foreach (ICallResult callResult in waiting.ToArray())
            {
                object answer;
                if (!answers.TryGetValue(callResult.Call, out answer))
                    continue;

                answers.Remove(callResult.Call);
                waiting.Remove(callResult);
                callResult.Dispatch(answer);
            }
        }

        /// <summary>
        /// Starts a call whose answer is already known.
        /// </summary>
        internal static SteamAPICall_t Answer(object answer)
        {
            lastCall++;
            answers[lastCall] = answer;
            return new SteamAPICall_t(lastCall);
        }

        internal static void Wait(ICallResult callResult)
        {
            waiting.Remove(callResult);
            waiting.Add(callResult);
        }

        internal static void Clear()
        {
            answers.Clear();
            waiting.Clear();
        }
    }

    internal interface ICallResult
    {
        ulong Call { get; }

        void Dispatch(object answer);
    }

    /// <summary>
    /// Waits for the answer of one call; a second Set replaces the call it waits for.
    /// </summary>
    public sealed class CallResult<T> : ICallResult
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate func;

        public ulong Call { get; private set; }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func)
        {
            Call = hAPICall.m_SteamAPICall;
            this.func = func;
            SteamAPI.Wait(this);
        }

        void ICallResult.Dispatch(object answer)
        {
            func((T)answer, false);
        }
    }
}

/*
 * A failed check never throws or stops the caller: it only writes to the Unity log, and the code
 * after it runs on. The Format variants build their message only on failure and pass it to the
 * plain ones, so every failure carries the same "Assert failed: " prefix. The flag checks read one
 * static set that all callers share for the whole run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torrotor.Framework.Diagnostics
{
    /// <summary>
    /// Checks that log their message when they fail: Critical ones as errors, Minor ones as
    /// warnings. Flags are names set and unset at run time, checked by the flag asserts.
    /// </summary>
    public static class Assert
    {
        /// <summary>
        /// A second SetFlag of the same name changes nothing, so one UnsetFlag clears a flag
        /// however often it was set.
        /// </summary>
        private static readonly HashSet<string> flags = new HashSet<string>();

        public static void Critical(bool condition, string message)
        {
            if (!condition)
                Debug.LogError("Assert failed: " + message);
        }

        /// <summary>
        /// string.Format runs only on failure, so a passing check spends nothing on it.
        /// </summary>
        public static void CriticalFormat(bool condition, string message, params object[] args)
        {
            if (!condition)
                Critical(false, string.Format(message, args));
        }

        public static void Minor(bool condition, string message)
        {
            if (!condition)
                Debug.LogWarning("Assert failed: " + message);
        }

        public static void MinorFormat(bool condition, string message, params object[] args)
        {
            if (!condition)
                Minor(false, string.Format(message, args));
        }

        public static void HasFlag(string flagName, string message)
        {
            Critical(flags.Contains(flagName), message);
        }

        public static void DoesntHaveFlag(string flagName, string message)
        {
            Critical(!flags.Contains(flagName), message);
        }

        public static void DoesntHaveFlagFormat(string flagName, string message, params object[] args)
        {
            CriticalFormat(!flags.Contains(flagName), message, args);
        }

        public static void SetFlag(string flagName)
        {
            flags.Add(flagName);
        }

        public static void UnsetFlag(string flagName)
        {
            flags.Remove(flagName);
        }
    }
}

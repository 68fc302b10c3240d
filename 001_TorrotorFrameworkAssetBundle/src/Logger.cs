/*
 * Filtering comes before the Log's text is built, so a message below the level never runs its
 * Func.
 */
using UnityEngine;

namespace Torrotor.Framework.AssetBundle
{
    /// <summary>
    /// Writes the messages at or above its level to a Unity logger.
    /// </summary>
    public sealed class Logger
    {
        public enum LogLevel
        {
            Trace,
            Info,
            None
        }

        private readonly ILogger logger;
        private readonly LogLevel logLevel;

        public Logger(ILogger logger, LogLevel logLevel)
        {
            this.logger = logger;
            this.logLevel = logLevel;
        }

        public void Trace(Log log)
        {
            Write(LogLevel.Trace, log);
        }

        public void Info(Log log)
        {
            Write(LogLevel.Info, log);
        }

        private void Write(LogLevel level, Log log)
        {
            // Levels compare by declaration order: at Info, Trace (0) is dropped and Info (1)
            // written; at None (2) both are dropped.
            if (level >= logLevel)
            {
                logger.Log("AssetBundle", log.ToString());
            }
        }
    }
}

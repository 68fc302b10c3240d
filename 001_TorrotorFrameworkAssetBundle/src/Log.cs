using System;

namespace Torrotor.Framework.AssetBundle
{
    /// <summary>
    /// A log message built only when a Logger writes it.
    /// </summary>
    public sealed class Log
    {
        private readonly Func<string> message;

        public Log(Func<string> message)
        {
            this.message = message;
        }

        public override string ToString()
        {
            return message();
        }
    }
}

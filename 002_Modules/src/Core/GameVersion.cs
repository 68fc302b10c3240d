/*
 * Immutable wrapper around a version string that converts implicitly to string. A default instance
 * converts to null.
 */
using System;

namespace Core
{
    public struct GameVersion
    {
        private readonly String version;

        public GameVersion(String version)
        {
            this.version = version;
        }

        public static implicit operator String(GameVersion obj) => obj.version;
    }
}

/*
 * Switches the hardware cursor texture by cursor type, using the first config entry with that
 * type; a request for the type already set does nothing.
 */
using System.Linq;
using Modules.Screen;
using UnityEngine;

namespace Modules.Screen
{
    public class CursorSwitchSystem : ICursorSwitchSystem
    {
        private CursorSwitchSystemConfig config;
        /// <summary>
        /// Starts at the enum's default value, so a first request for that value changes nothing.
        /// </summary>
        private Core.Enum.ECursorType currentCursor;

        public CursorSwitchSystem(CursorSwitchSystemConfig config)
        {
            this.config = config;
        }

        public void UpdateCursor(Core.Enum.ECursorType cursorType)
        {
            if (currentCursor != cursorType)
            {
                currentCursor = cursorType;
                CursorSwitchEntry entry = config.Actions.FirstOrDefault(a => a.CursorType == cursorType);
                // The hotspot sits 12 by 4 pixels from the texture's top-left corner.
                Cursor.SetCursor(entry.CursorTexture, new Vector2(12f, 4f), CursorMode.Auto);	
            }
        }
    }
}

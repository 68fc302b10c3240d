/*
 * Gives a trap's tooltip its texts by looking up the trap's name and description terms in I2
 * Localization.
 */
using I2.Loc;
using Modules.Board;
using Modules.Traps;
using UnityEngine;

namespace Modules.Screen
{
    /// <summary>
    /// The tooltip of a trap, with its name and description.
    /// </summary>
    public class TrapToolTipInfo : ToolTipInfo
    {
        private readonly ComplexTrapEntity trap;

        public TrapToolTipInfo(ComplexTrapEntity trap, Transform anchor, EDirection direction, Vector2 offset)
            : base(anchor, direction, offset)
        {
            this.trap = trap;
        }

        /// <summary>
        /// Both texts are translated on every read, not once at construction, so a read after a
        /// language change gets the new language.
        /// </summary>
        public override string Title => LocalizationManager.GetTermTranslation(trap.TrapName);
        public override string Description => LocalizationManager.GetTermTranslation(trap.TrapDescription);
    }
}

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
        public TrapToolTipInfo(ComplexTrapEntity trap, Transform anchor, EDirection direction, Vector2 offset)
            : base(anchor, direction, offset)
        {
            Trap = trap;
        }

        public ComplexTrapEntity Trap { get; private set; }

        public override string Title => LocalizationManager.GetTermTranslation(Trap.TrapName);
        public override string Description => LocalizationManager.GetTermTranslation(Trap.TrapDescription);
    }
}

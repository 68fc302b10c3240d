/*
 * Shows a monster in a tooltip, with its name and description translated from the monster's
 * localization ids on every read, so they follow the current language; placement goes to
 * ToolTipInfo.
 */
using I2.Loc;
using Modules.Board;
using Modules.Character;
using UnityEngine;

namespace Modules.Screen
{
    /// <summary>
    /// The tooltip of a monster, with its name and description.
    /// </summary>
    public class EnemyDetailToolTipInfo : ToolTipInfo
    {
        /// <summary>
        /// Kept rather than copied, so the texts always come from the monster's current ids.
        /// </summary>
        private readonly BaseMonster monster;

        public EnemyDetailToolTipInfo(BaseMonster monster, Transform anchor, EDirection direction, Vector2 offset)
            : base(anchor, direction, offset)
        {
            this.monster = monster;
        }

        public override string Title => LocalizationManager.GetTermTranslation(monster.NameLocId);
        public override string Description => LocalizationManager.GetTermTranslation(monster.DescriptionLocId);
    }
}

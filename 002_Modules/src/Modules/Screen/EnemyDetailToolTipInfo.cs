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
        public EnemyDetailToolTipInfo(BaseMonster monster, Transform anchor, EDirection direction, Vector2 offset)
            : base(anchor, direction, offset)
        {
            Monster = monster;
        }

        public BaseMonster Monster { get; private set; }

        public override string Title => LocalizationManager.GetTermTranslation(Monster.NameLocId);
        public override string Description => LocalizationManager.GetTermTranslation(Monster.DescriptionLocId);
    }
}

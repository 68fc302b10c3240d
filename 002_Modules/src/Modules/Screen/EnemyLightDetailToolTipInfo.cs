using Modules.Board;
using Modules.Character;
using UnityEngine;

namespace Modules.Screen
{
    /// <summary>
    /// The monster tooltip shown with the light detail prefab.
    /// </summary>
    public class EnemyLightDetailToolTipInfo : EnemyDetailToolTipInfo
    {
        public EnemyLightDetailToolTipInfo(BaseMonster monster, Transform anchor, EDirection direction, Vector2 offset)
            : base(monster, anchor, direction, offset) { }
    }
}

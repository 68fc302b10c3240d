using Modules.Board;
using Modules.Character;
using UnityEngine;

namespace Modules.Screen
{
    /// <summary>
    /// The monster tooltip shown with the medium detail prefab.
    /// </summary>
    public class EnemyMediumDetailToolTipInfo : EnemyDetailToolTipInfo
    {
        public EnemyMediumDetailToolTipInfo(BaseMonster monster, Transform anchor, EDirection direction, Vector2 offset)
            : base(monster, anchor, direction, offset) { }
    }
}

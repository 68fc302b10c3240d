using Modules.Board;
using Modules.Character;
using Core.Interface;
using UnityEngine;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// Supplies a pathfinding filter to a character's move requests; owners that are not
    /// BaseCharacter are left unaffected.
    /// </summary>
    public class MoveFilterStatusEffect : BaseStatusEffect
    {
        [UnityEngine.SerializeField]
        private PathfindingFilter filter;

        private BaseCharacter character;

        public override void Init(Core.DataTypes.StatusId id, IEntity owner, ICompositeStatus status)
        {
            if (owner is BaseCharacter)
            {
                this.character = (BaseCharacter)owner;
                this.character.OnGetMoveFilter += this.OnGetMoveFilter;
            }
        }

        /// <summary>
        /// Returns the same serialized filter on every request.
        /// </summary>
        public PathfindingFilter OnGetMoveFilter() => this.filter;

        public override void Dispose()
        {
            if (this.character != null)
            {
                this.character.OnGetMoveFilter -= this.OnGetMoveFilter;
            }
        }
    }
}

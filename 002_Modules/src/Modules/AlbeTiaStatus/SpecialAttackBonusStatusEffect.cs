using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// Gives an attack bonus against targets within a tile range; the owner itself never counts as
    /// a target.
    /// </summary>
    public class SpecialAttackBonusStatusEffect : BaseStatusEffect
    {

        [SerializeField]
        private bool consumeStack;

        [SerializeField]
        private bool isGlobalUse;

        [SerializeField]
        private int targetMaxTileDistance;

        [SerializeField]
        private int attackBonusValue;

        private IEntity owner;
        private ICompositeStatus status;
        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.owner = owner;
            this.status = status;
            owner.OnGetSpecialAttackBonus += this.OnGetSpecialAttackBonus;
        }

        private int OnGetSpecialAttackBonus(IEntity target)
        {
            int returnedBonus = 0;

            if (target == owner)
            {
                return returnedBonus;
            }
            // Unless isGlobalUse is set, the bonus applies only while the owner is the current
            // hero.
            if (isGlobalUse  == false && !ReferenceEquals(GameEngine.Module<IGamePhasesModule>().CurrentHero, owner))
            {
                return returnedBonus;
            }
            var boardModule = GameEngine.Module<IBoardModule>();
            var ownerTileId = boardModule.GetTileIdFromPosition(owner.Position);
            var targetTileId = boardModule.GetTileIdFromPosition(target.Position);
            var distanceBetween = BoardUtil.DistanceBetweenTiles(ownerTileId, targetTileId);
            // The range is inclusive, e.g. a max of 1 covers adjacent tiles and stops at distance
            // 2.
            if (distanceBetween > targetMaxTileDistance)
            {
                return returnedBonus;
            }

            returnedBonus = attackBonusValue;
            // A stack is spent for each query that returns the bonus.
            if (consumeStack)
            {
                this.status.ModifyStack(-1);
            }

            return returnedBonus;
        }

        public override void Dispose() => owner.OnGetSpecialAttackBonus -= this.OnGetSpecialAttackBonus;
    }
}

using System;
using Modules.Character;
using Core.Enum;
using Core.Interface;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// Lowers damage from attackers at least triggerRange squares away.
    /// </summary>
    public class ToughnessStatusEffect : BaseStatusEffect
    {
        private BaseCharacter owner;

        [UnityEngine.SerializeField]
        private int triggerRange;

        [UnityEngine.SerializeField]
        private int damageReduction;

        public override void Init(Core.DataTypes.StatusId id, Core.Interface.IEntity owner, ICompositeStatus status)
        {
            // The owner must be a BaseCharacter, since the subscription uses it without a check.
            this.owner = owner as BaseCharacter;
            this.owner.OnWillReceiveDamage += this.OnWillReceiveDamage;
        }

        public int OnWillReceiveDamage(int damage, BaseCharacter receiver, IEntity sender, EAttackTags attackTags)
        {
            // Damage with no sender is passed through unchanged.
            if (sender == null) { return damage; }
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();


            Core.DataTypes.SquareId senderId = boardModule.GetSquareIdFromEntity(sender);
            Core.DataTypes.SquareId receiverId = boardModule.GetSquareIdFromEntity(receiver);

            // Chebyshev distance, the larger axis gap, so diagonals count as one step, e.g. a gap
            // of 3 by 2 is 3.
            int sqrDistance = Math.Abs(senderId.x - receiverId.x) > Math.Abs(senderId.y - receiverId.y) ? Math.Abs(senderId.x - receiverId.x) : Math.Abs(senderId.y - receiverId.y);

            // Nothing here bounds the result, so the reduction can exceed the damage.
            return sqrDistance >= this.triggerRange ? damage - this.damageReduction : damage;
        }

        public override void Dispose()
        {
            this.owner.OnWillReceiveDamage -= this.OnWillReceiveDamage;
        }
    }
}

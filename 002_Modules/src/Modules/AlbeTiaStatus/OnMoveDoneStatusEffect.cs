using System.Collections;
using Core.Interface;
using Core.DataTypes;
using UnityEngine;
using Modules.Entity;
using Modules.AttackSpell;
using System.Collections.Generic;


namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// Reacts every time the owner finishes a move.
    /// </summary>
    public class OnMoveDoneStatusEffect : BaseStatusEffect
    {
        private enum EMoveDoneEffect
        {
            ConsumeStack,
            CastAttackSpell,
            TargetDuration
        }

        [SerializeField]
        private EMoveDoneEffect effect;

        [SerializeField]
        [IdFromDatabase(typeof(AttackSpellId))]
        private AttackSpellId spellId;

        [SerializeField]
        private int targetDuration;

        private IEntity owner;
        private ICompositeStatus status;

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.owner = owner;
            this.status = status;
            owner.OnMoveDone += this.OnMoveDone;
        }

        private void OnMoveDone()
        {
            switch (this.effect)
            {
                case EMoveDoneEffect.ConsumeStack:
                    this.status.ModifyStack(-1);
                    break;
                case EMoveDoneEffect.CastAttackSpell:
                    // Started on the coroutine runner because the move event cannot wait for the
                    // spell.
                    GameEngine.CoroutineRunner.Invoke(this.CastSpell());
                    break;
                case EMoveDoneEffect.TargetDuration:
                    // Raises the duration to the target only when it is lower.
                    if (this.status.Duration < this.targetDuration)
                    {
                        this.status.ModifyDuration(this.targetDuration - this.status.Duration);
                    }

                    break;
            }
        }

        /// <summary>
        /// Loads the spell, casts it from the owner on the owner, then releases it.
        /// </summary>
        private IEnumerator CastSpell()
        {
            IAttackSpellRequest spellRequest = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest(this.spellId);

            yield return spellRequest;
            IBaseAttackSpell baseAttackSpell = spellRequest.attackSpell;
            yield return baseAttackSpell.UseAttackSpell(this.owner, new List<IEntity> { this.owner });
            spellRequest.Dispose();
        }

        /// <summary>
        /// Assumes Init ran, since the owner is used without a null check.
        /// </summary>
        public override void Dispose()
        {
            owner.OnMoveDone -= this.OnMoveDone;
        }
    }
}

using System.Collections;
using Core.Interface;
using Core.DataTypes;
using UnityEngine;
using Modules.Character;
using static DiceRoller;
using Core.Enum;
using Modules.AttackSpell;
using System.Collections.Generic;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// Reacts to damage on a BaseCharacter owner; other owners never trigger it.
    /// </summary>
    public class OnDamageReceivedStatusEffect : BaseStatusEffect
    {
        private enum EOnDamageReceived
        {
            ConsumeStack,
            CastAttackSpell,
            AttackTreshold
        }


        [SerializeField]
        private EOnDamageReceived effect;

        /// <summary>
        /// Compared with the base roll before modifiers, so a threshold of 15 consumes a stack on a
        /// natural 15 or higher.
        /// </summary>
        [SerializeField]
        [Range(0, 20)]
        private int rollTreshold;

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

            if (owner is BaseCharacter)
            {
                ((BaseCharacter)owner).OnDamageReceived += this.OnDamageReceived;
            }
        }

        /// <summary>
        /// ConsumeStack removes one stack per damage event, whatever the amount.
        /// </summary>
        public void OnDamageReceived(DiceRollResult result, int damage, IEntity source, Core.Enum.EAttackTags attackTags)
        {
            switch (this.effect)
            {
                case EOnDamageReceived.ConsumeStack:
                    this.status.ModifyStack(-1);
                    break;
                case EOnDamageReceived.CastAttackSpell:
                    // The cast runs as a separate coroutine, so this handler returns before the
                    // spell has finished.
                    GameEngine.CoroutineRunner.Invoke(this.CastSpell());
                    break;
                case EOnDamageReceived.AttackTreshold:
                    if (result.baseRollValue >= this.rollTreshold)
                    {
                        this.status.ModifyStack(-1);
                    }
                    break;
            }
        }

        /// <summary>
        /// Loads the spell, casts it from the owner on the owner, and releases the request after
        /// the cast.
        /// </summary>
        private IEnumerator CastSpell()
        {
            IAttackSpellRequest spellRequest = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest(this.spellId);

            yield return spellRequest;
            IBaseAttackSpell baseAttackSpell = spellRequest.attackSpell;
            yield return baseAttackSpell.UseAttackSpell(this.owner, new List<IEntity> { this.owner });
            spellRequest.Dispose();
        }

        public override void Dispose()
        {
            if (this.owner is BaseCharacter)
            {
                ((BaseCharacter)this.owner).OnDamageReceived -= this.OnDamageReceived;
            }
        }
    }
}

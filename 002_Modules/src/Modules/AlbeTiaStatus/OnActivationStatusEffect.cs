using System.Collections;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using Modules.AttackSpell;
using System.Collections.Generic;
using Modules.GamePhases;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// Runs one configured action each time the owner activates.
    /// </summary>
    public class OnActivationStatusEffect : BaseStatusEffect
    {
        private enum EOnActivationEffect
        {
            ConsumeStack,
            CastAttackSpell,
            TargetDuration
        }

        [SerializeField]
        private EOnActivationEffect effect;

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
        }

        public override IEnumerator OnOwnerActivation()
        {
            switch (this.effect)
            {
                case EOnActivationEffect.ConsumeStack:
                    this.status.ModifyStack(-1);
                    yield break;
                case EOnActivationEffect.CastAttackSpell:
                    yield return this.CastSpell();
                    yield break;
                case EOnActivationEffect.TargetDuration:
                    // Only raises the duration up to the target, never lowers it, e.g. 1 with
                    // target 3 adds 2; a duration of 4 stays 4.
                    if (this.status.Duration < this.targetDuration)
                    {
                        this.status.ModifyDuration(this.targetDuration - this.status.Duration);
                    }
                    yield break;
                default:
                    yield break;
            }
        }

        /// <summary>
        /// Loads the spell, waits for it, then casts it from the owner at the owner alone before
        /// releasing the request.
        /// </summary>
        private IEnumerator CastSpell()
        {
            IAttackSpellRequest spellRequest = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest(this.spellId);

            yield return spellRequest;
            IBaseAttackSpell baseAttackSpell = spellRequest.attackSpell;
            yield return baseAttackSpell.UseAttackSpell(this.owner, new List<IEntity> { this.owner });
            spellRequest.Dispose();
        }

        public override void Dispose() { }
    }
}

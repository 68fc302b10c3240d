using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using static DiceRoller;
using Modules.AttackSpell;
using Modules.Character;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// When a matching attack damages the owner, casts a spell back at the attacker and spends one
    /// stack.
    /// </summary>
    public class FireShieldStatusEffect : BaseStatusEffect
    {
        public delegate void OnFireShieldEffectEvent(IEntity source, IEntity target);
        public static OnFireShieldEffectEvent OnFireShieldEffect;
        [SerializeField]
        [IdFromDatabase(typeof(AttackSpellId))]
        private AttackSpellId fireShieldEffectId;

        [SerializeField]
        [BitMask(typeof(EAttackTags))]
        private EAttackTags attackTagsToMatch;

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

        public void OnDamageReceived(DiceRollResult result, int damage, IEntity source, EAttackTags attackTags)
        {
            // Every required tag must be present; extra tags are fine. With no tags required,
            // every hit matches.
            if ((attackTagsToMatch & attackTags) != attackTagsToMatch) { return; }

            // The cast runs on its own coroutine, so the stack is spent before the spell resolves.
            GameEngine.CoroutineRunner.Invoke(this.CastSpell(source));
            this.status.ModifyStack(-1);
        }

        /// <summary>
        /// Raises the static event before the spell loads, then casts from the owner at the
        /// attacker.
        /// </summary>
        private IEnumerator CastSpell(IEntity target)
        {
            if (OnFireShieldEffect != null)
            {
                OnFireShieldEffect.Invoke(owner, target);
            }
            IAttackSpellRequest spellRequest = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest(this.fireShieldEffectId);

            yield return spellRequest;
            IBaseAttackSpell baseAttackSpell = spellRequest.attackSpell;
            yield return baseAttackSpell.UseAttackSpell(this.owner, new List<IEntity> { target });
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

/*
 * Cancels incoming damage to a character owner when the attack carries every configured tag. It
 * does this by hooking the character's OnWillReceiveDamage and unhooking it in Dispose.
 */
using Core;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using Modules.Character;
using Core.Enum;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    ///     <para>Blocks the damage of attacks that carry all the configured attack tags.</para>
    /// </summary>
    public class BlockDamageStatusEffect : BaseStatusEffect
    {
        [SerializeField, BitMask(typeof(EAttackTags))]
        private EAttackTags attackTagsToMatch;
        
        IEntity owner;
        ICompositeStatus status;

        public BlockDamageStatusEffect()
        {
        }

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.owner = owner;
            var character = owner as BaseCharacter;
            // Only a BaseCharacter owner gets the damage hook; for any other owner the effect does
            // nothing.
            if (character != null)
            {
                character.OnWillReceiveDamage += OnWillReceiveDamage;
            }
        }

        public int OnWillReceiveDamage(int damage, BaseCharacter receiver, IEntity sender, EAttackTags attackTags)
        {
            // Subset test on the bit mask: with tags A|B configured, an attack tagged A|B|C
            // returns 0, while one tagged A alone passes its damage through unchanged. A zero mask
            // matches every attack.
            if ((attackTagsToMatch & attackTags) == attackTagsToMatch)
            {
                return 0;
            }
            return damage;
        }

        public override void Dispose()
        {
            var character = owner as BaseCharacter;
            if (character != null)
            {
                character.OnWillReceiveDamage -= OnWillReceiveDamage;
            }
        }
    }
}

/*
 * Makes attacks aimed at the owner miss by joining the static AttackSpell.OnDetermineHitResults;
 * each forced miss costs one stack.
 */
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;


namespace Modules.AlbeTiaStatus
{
	public class DodgeNextAttackStatusEffect : BaseStatusEffect
    {
        private IEntity owner;
        private ICompositeStatus status;

        public DodgeNextAttackStatusEffect()
        {
        }

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.status = status;
            this.owner = owner;
            // The event is static and sees every attack, so Dispose must unhook it or the handler
            // keeps running after the effect ends.
            AttackSpell.AttackSpell.OnDetermineHitResults += OnDetermineHitResults;
        }

        private AttackSpell.AttackSpell.DetermineHitResultsInfo OnDetermineHitResults(IEntity source, IEntity target)
        {
            // Attacks on other targets get an info with success false and no forced hit result.
            if (target == owner)
            {
                status.ModifyStack(-1);
                return new AttackSpell.AttackSpell.DetermineHitResultsInfo
                {
                    success = true,
                    hitResult = EHitResult.Miss,
                };
            }
            return new AttackSpell.AttackSpell.DetermineHitResultsInfo { success = false };
        }

        public override void Dispose()
        {
            AttackSpell.AttackSpell.OnDetermineHitResults -= OnDetermineHitResults;
        }
    }
}

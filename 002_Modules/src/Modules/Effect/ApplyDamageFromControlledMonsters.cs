/*
 * Effect that damages a living hero by one point for each living monster in that hero's Monsters
 * collection that the game phase module rates as an enemy of the hero.
 */
using System.Collections;
using System.Linq;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using UnityEngine;
using UnityEngine.Assertions;

namespace Modules.Effect
{
	public class ApplyDamageFromControlledMonsters : BaseEffect
	{
		[SerializeField, BitMask(typeof(EAttackTags))]
		private EAttackTags attackTags;

		[SerializeField]
		private EBaseEffectTarget entity;



		public override IEnumerator PerformEffect(BaseEffectArgs args)
		{
			var target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
			var phaseModule = GameEngine.Module<IGamePhasesModule>();
            if ( target is BaseHero && target != null && !target.IsDead())
            {
                var heroTarget = (BaseHero)target;
                // Example: three listed monsters, one dead and two alive enemies, add up to 2
                // damage; a total of zero deals no damage at all.
                var totalDamage = heroTarget.Monsters.Sum(monster => {
                    if ( !monster.IsDead() && phaseModule.GetAlignement(monster, target) == EEntitySide.Enemy) {
                        return 1;
                    }
                    return 0;
                });

                if ( totalDamage > 0)
                {
                    target.ReceiveDamage(totalDamage, args.RollResult, args.Source, attackTags);
                }
            }

            yield return null;
		}
	}
}

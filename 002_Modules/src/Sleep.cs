/*
 * Attack spell that ignores the targets it is given and casts on the hero's current spell targets
 * after validating them; because this override does not yield, that selection happens at call
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.AttackSpell;
using Modules.Character;

public class Sleep : HeroAttackSpell
{
    public override IEnumerator UseAttackSpell(IEntity source, List<IEntity> targets, SquareId squareId = null)
    {
        BaseHero hero = source as BaseHero;
        var bestTargetsFirst = hero.GetCurrentSpellTargets();
        ValidateTargets(hero, bestTargetsFirst);

        return base.UseAttackSpell(source, bestTargetsFirst, null);
    }
}

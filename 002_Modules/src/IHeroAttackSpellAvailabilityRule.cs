/*
 * Rule contract with an Init step and a Validate call that returns a bool.
 */
using Modules.AttackSpell;
using Modules.Character;

public interface IHeroAttackSpellAvailabilityRule
{
    void Init();
    bool Validate();
}

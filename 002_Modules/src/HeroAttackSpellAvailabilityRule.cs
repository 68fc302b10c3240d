using Core.Enum;
using Core.DataTypes;
using Modules.Character;

/// <summary>
/// Rules available for HeroAttackSpells
/// Any ScriptableObject derived from this class will be available in the Inspector
/// for the HeroAttackSpells
/// With this rule, you can add custom rule on your and let you design the custom availability
/// rule you'll need.
/// </summary>
[System.Serializable]
public abstract class HeroAttackSpellAvailabilityRule : UnityEngine.MonoBehaviour, IHeroAttackSpellAvailabilityRule
{
    /// <summary>
    /// Called once to subscribe; Validate answers whether the spell is usable now.
    /// </summary>
    public abstract void Init();
    public abstract bool Validate();
}

/*
 * Fills the general tab for one hero: the ability title and description are localized from the
 * entity module's hero config, then each stat displayer switches to that hero.
 */
using Core.Component.Generic;
using Core.Interface;
using Modules.Character;
using Modules.Entity;
using TMPro;
using UnityEngine;

/// <summary>
/// The armory's general tab: the hero's ability and its stats, gear included.
/// </summary>
public class ArmoryGeneralInfoPanel : MonoBehaviour
{
    [SerializeField] private StatDisplayer[] heroStats;
    [SerializeField] private TextMeshProUGUI abilityTitle;
    [SerializeField] private TextMeshProUGUI abilityDescription;

    /// <summary>
    /// hero must not be null, as its Id is read before anything else.
    /// </summary>
    public void SetHero(BaseHero hero)
    {
        HeroConfigEntry data = GameEngine.Module<IEntityModule>().GetHeroConfig(hero.Id);
        abilityTitle.text = I2.Loc.ScriptLocalization.Get(data.AbilityName);
        abilityDescription.text = I2.Loc.ScriptLocalization.Get(data.AbilityDescription);

        foreach (StatDisplayer statDisplayer in heroStats)
        {
            statDisplayer.SwitchHero(hero);
        }
    }
}

/*
 * Shows a hero's lore, ability text, power slots and stats. SwitchHero clears the power bar's
 * previous spells, fills the texts, waits for the bar to load the new hero's spells and then
 * refreshes each stat displayer. UpdateInfos refreshes the slots and stats without loading
 * anything again. Dispose releases the bar and saves progression, and it also runs on destroy.
 */
using Core.DataTypes;
using Core.Component.Generic;
using Core.Interface;
using Modules.Character;
using Modules.Entity;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class MapHeroInfoPanel : MonoBehaviour
{
    [SerializeField]
    private HeroStatDisplayer[] heroStats;
    [SerializeField]
    private HeroPowerInfoBar powerInfoBar;

    [SerializeField]
    private TextMeshProUGUI lore;
    [SerializeField]
    private TextMeshProUGUI abilityTitle;
    [SerializeField]
    private TextMeshProUGUI abilitydescription;

    public IEnumerator SwitchHero(BaseHero hero)
    {
        if (powerInfoBar != null)
        {
            // The power bar clears its spell list only in Dispose, so it must be disposed before
            // it loads another hero's spells.
            powerInfoBar.Dispose();
        }
        HeroConfigEntry data = GameEngine.Module<IEntityModule>().GetHeroConfig(hero.Id);
        if (lore != null)
        {
            lore.text = I2.Loc.ScriptLocalization.Get(data.HeroLore);
        }
        abilityTitle.text = I2.Loc.ScriptLocalization.Get(data.AbilityName);
        abilitydescription.text = I2.Loc.ScriptLocalization.Get(data.AbilityDescription);

        if (powerInfoBar != null)
        {
            yield return powerInfoBar.SwitchHero(hero);
        }
        else { yield return null; }

        foreach (HeroStatDisplayer statDisplayer in heroStats)
        {
            statDisplayer.SwitchHero(hero);
        }
    }

    public void UpdateInfos(BaseHero hero)
    {
        if (powerInfoBar != null)
        {
            powerInfoBar.UpdateDisplayedSlots();
        }

        foreach (HeroStatDisplayer statDisplayer in heroStats)
        { 
            statDisplayer.SwitchHero(hero);
        }
    }

    public void Dispose()
    {
        if (powerInfoBar != null)
        {
            powerInfoBar.Dispose();
        }
        GameEngine.Module<IProgressionModule>().SaveProgression();

    }

    void OnDestroy()
    {
        Dispose();
    }
}

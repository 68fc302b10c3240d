/*
 * Shows the hit points a surge heals instead of a raw stat value. It listens to surge value, surge
 * bonus, surge multiplier and hit points, and any change to one of them recomputes the amount from
 * the current hero's stats. The configured stat is read only for the initial call, and the
 * override ignores that value.
 */
using Core.Component.Generic;
using Core.Enum;
using Modules.Character;
using Modules.AlbeTiaStats;
using UnityEngine;

public class HeroSurgeDisplayer : HeroStatDisplayer
{
    public override void SwitchHero(BaseCharacter hero)
    {
        // Listeners on the previous hero are removed before the new hero is stored.
        UnregisterListeners();
        currentHero = hero;
        hero.RegisterStatModifiedEvent(EStat.SurgeValue,             UpdateHeroStat);
        hero.RegisterStatModifiedEvent(EStat.SurgeBonus,             UpdateHeroStat);
        hero.RegisterStatModifiedEvent(EStat.SurgeMultiplier,        UpdateHeroStat);
        hero.RegisterStatModifiedEvent(EStat.HitPoints,              UpdateHeroStat);

        UpdateHeroStat(hero.GetStat(stat), 0, 0);
    }

    void UnregisterListeners()
    {
        if (currentHero != null)
        {
            currentHero.UnRegisterStatModifiedEvent(EStat.SurgeValue,             UpdateHeroStat);
            currentHero.UnRegisterStatModifiedEvent(EStat.SurgeBonus,             UpdateHeroStat);
            currentHero.UnRegisterStatModifiedEvent(EStat.SurgeMultiplier,        UpdateHeroStat);
            currentHero.UnRegisterStatModifiedEvent(EStat.HitPoints,              UpdateHeroStat);
        }
    }

    public override void UpdateHeroStat(BaseHero hero)
    {
        var surgeValue = hero.GetStat(EStat.SurgeValue);
        var bonus = hero.GetStat(EStat.SurgeBonus);
        float multiplier = hero.GetStat(EStat.SurgeMultiplier) / 100.0f;

        StatInfo info = hero.GetStatInfo(EStat.HitPoints);
        // Max hit points divided by surge value is integer division; the bonus is then added and
        // the percentage multiplier applied. For example, max 42, surge value 4, bonus 2 and
        // multiplier 150 give 42/4 = 10, then 12, then 18.
        var healAmount = Mathf.RoundToInt((info.max / surgeValue + bonus) * multiplier);
        valueText.text = healAmount.ToString();

    }

    /// <summary>
    /// Ignores its arguments and recomputes from currentHero with the same formula, so an event
    /// from any of the four stats gives the same result.
    /// </summary>
    public override void UpdateHeroStat(int current, int min, int max)
    {
        int surgeValue = currentHero.GetStat(EStat.SurgeValue);
        int bonus = currentHero.GetStat(EStat.SurgeBonus);
        float multiplier = currentHero.GetStat(EStat.SurgeMultiplier) / 100.0f;

        StatInfo info = currentHero.GetStatInfo(EStat.HitPoints);

        var healAmount = Mathf.RoundToInt((info.max / surgeValue + bonus) * multiplier);
        
        valueText.text = healAmount.ToString();
    }

    protected override void OnDestroy()
    {
        UnregisterListeners();
        base.OnDestroy();
    }
}

/*
 * Shows one configured stat of a character as text and keeps it current. SwitchHero moves the
 * stat-change listener from the previous character to the new one and writes the current value at
 * once, and OnDestroy removes the listener. Subclasses override the update methods to show derived
 * values.
 */
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.AlbeTiaStats;
using TMPro;
using UnityEngine;

namespace Core.Component.Generic
{
    public class StatDisplayer : MonoBehaviour
    {
        [SerializeField]
        protected EStat stat;

        [SerializeField]
        protected TextMeshProUGUI valueText;

        protected BaseCharacter currentHero;

        public virtual void SwitchHero(BaseCharacter hero)
        {
            if (currentHero != null)
            {
                currentHero.UnRegisterStatModifiedEvent(stat, UpdateHeroStat);
            }
            currentHero = hero;
            hero.RegisterStatModifiedEvent(stat, UpdateHeroStat);

            // Writes the value immediately, since the listener only fires on later changes; min
            // and max are passed as zero and ignored here.
            UpdateHeroStat(hero.GetStat(stat), 0, 0);
        }

        public virtual void UpdateHeroStat(BaseHero hero)
        {
            valueText.text = hero.GetStat(stat).ToString();
        }

        public virtual void UpdateHeroStat(int current, int min, int max)
        {
            valueText.text = current.ToString();
        }

        protected virtual void OnDestroy()
        {
            if (currentHero != null)
            {
                currentHero.UnRegisterStatModifiedEvent(stat, UpdateHeroStat);
            }
            currentHero = null;
        }
    }
}

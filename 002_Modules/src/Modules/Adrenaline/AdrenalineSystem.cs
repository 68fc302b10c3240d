/*
 * Tracks the party's adrenaline in points, where one gauge is XpPerGauge points and the configured
 * steps form cumulative level thresholds. The constructor fixes the maximum and the starting
 * value; AddAdrenaline clamps each change and raises OnAdrenalineChanged; ActivateAdrenaline
 * spends the cost of the reached level and gives the hero a status. While any hero holds that
 * status, its remaining duration times XpPerGauge is held back from the usable maximum.
 */
using Core.DataTypes;
using Core.Interface;
using System.Collections;
using System.Linq;
using Core.Enum;
using Modules.Character;
using UnityEngine;

namespace Modules.Adrenaline
{
    public class AdrenalineSystem : IAdrenalineSystem
    {
        #region Adrenaline info

        /// <summary>
        /// Snapshot sent with OnAdrenalineChanged; below the first threshold the level is -1 and
        /// the duration 0.
        /// </summary>
        public struct AdrenalineInfo
        {
            public int adrenaline;
            public int maxAdrenaline;
            public int adrenalineLevel;
            public int adrenalineDuration;
            public int gaugeCount;
            
            public AdrenalineInfo(int adrenaline, int maxAdrenaline, int adrenalineLevel, int adrenalineDuration, int gaugeCount )
            {
                this.adrenaline = adrenaline;
                this.maxAdrenaline = maxAdrenaline;
                this.adrenalineLevel = adrenalineLevel;
                this.adrenalineDuration = adrenalineDuration;
                this.gaugeCount = gaugeCount;
            }
        }
        
        #endregion
        #region Events
        
        public delegate void OnAdrenalineChangedEvent(AdrenalineInfo info);
        public event OnAdrenalineChangedEvent OnAdrenalineChanged;
        #endregion
        #region Public methods
        
        /// <summary>
        /// Example: steps of 2, 3 and 5 gauges at 100 points per gauge give a maximum of 1000.
        /// </summary>
        public AdrenalineSystem(AdrenalineConfig config,EDifficulty difficulty)
        {
            this.config = config;
            foreach(var adrenalineValues in config.AdrenalineSteps)
            {
                this.maxAdrenaline += adrenalineValues.GaugeCount * config.XpPerGauge;
            }
            this.adrenaline = config.AdrenalineStartingValues
                .First(a=> a.Difficulty.Has(difficulty))
                .StartValue;
        }
        
        /// <summary>
        /// Uses the first hero found holding their adrenaline status: a remaining duration of 2 at
        /// 100 points per gauge reserves 200. Returns 0 when no hero holds one.
        /// </summary>
        public int GetReservedAdrenaline()
        {
            var heroes = GameEngine.Module<IGamePhasesModule>().Heroes;
            foreach(var hero in heroes)
            {
                var status = config.AdrenalineStatus.FirstOrDefault(e => e.HeroId == hero.Id);
                if (hero.HasStatus(status.AdrenalineStatus))
                {
                    return hero.GetStatusRemainingDuration(status.AdrenalineStatus) * config.XpPerGauge;
                }
            }
        
            return 0;
        }
        
        /// <summary>
        /// Example: with a maximum of 1000 and 200 reserved, adding 500 to 600 gives 800, not 1100.
        /// Negative quantities spend down to 0, and the event fires only if the clamped value
        /// differs from the old one.
        /// </summary>
        public void AddAdrenaline(int quantity)
        {
            var oldValue = this.adrenaline;
            
            this.adrenaline += quantity;
            var maxPointinUse = this.maxAdrenaline - GetReservedAdrenaline();
            this.adrenaline = Mathf.Clamp(this.adrenaline, 0, maxPointinUse);
        
            if (oldValue != this.adrenaline)
            {
                OnAdrenalineChanged?.Invoke(GetAdrenalineInfo());
            }
        }

        /// <summary>
        /// Does nothing while a status is still running or below the first threshold. Otherwise it
        /// spends the cumulative cost of the reached level, not the whole pool, before the sound
        /// and the status.
        /// </summary>
        public IEnumerator ActivateAdrenaline(IEntity source)
        {
            if (GetReservedAdrenaline() > 0)
                yield break;
            var statusEntry = config.AdrenalineStatus.FirstOrDefault(e => e.HeroId == source.Id);
            var info = GetAdrenalineInfo();
        
            if (info.adrenalineLevel < 0 || info.adrenalineLevel >= config.AdrenalineSteps.Count)
            {
                yield break;
            }

            AddAdrenaline(-GetAdrenalineForLevel(info.adrenalineLevel));
            
            GameEngine.Module<ISoundModule>().PlaySound(new SoundId("SFX_AdrenalineRush_In"));
            yield return source.ReceiveStatus(statusEntry.AdrenalineStatus, source, this.config.AdrenalineSteps[info.adrenalineLevel].AdrenalineDuration);
        }

        /// <summary>
        /// Sums steps 0 through level: with steps of 2, 3 and 5 gauges at 100 points, level 1 costs
        /// 500, so activating at 650 leaves 150.
        /// </summary>
        int GetAdrenalineForLevel(int level)
        {
            int adrenalineCost = 0;
            for (int i = 0; i <= level; i++)
            {
                adrenalineCost += this.config.AdrenalineSteps[i].GaugeCount * this.config.XpPerGauge;
            }

            return adrenalineCost;
        }
        
        public AdrenalineInfo GetAdrenalineInfo()
        {
            var level = GetAdrenalineCurrentLevel();
            var duration = level >= 0 ? this.config.AdrenalineSteps[level].AdrenalineDuration : 0;
            // gaugeCount rounds down: 650 points at 100 per gauge report 6.
            return new AdrenalineInfo(this.adrenaline, this.maxAdrenaline, level, duration, adrenaline / config.XpPerGauge );
        }

        /// <summary>
        /// Spends one gauge only when at least one whole gauge is held; otherwise nothing changes
        /// and no event fires.
        /// </summary>
        public void PreventEncounter()
        {
            if (GetAdrenalineInfo().gaugeCount > 0)
            {
                AddAdrenaline(-config.XpPerGauge);
            }
        }

        #endregion
        #region Private methods
        
        /// <summary>
        /// Returns the last step whose cumulative threshold the points reach: with thresholds 200,
        /// 500 and 1000, 650 points give level 1 and 150 give -1.
        /// </summary>
        int GetAdrenalineCurrentLevel()
        {
            var level = -1;
            var total = 0;
            for (var i = 0;i < this.config.AdrenalineSteps.Count;i++)
            {
                var step = this.config.AdrenalineSteps[i];
                total += step.GaugeCount * this.config.XpPerGauge;
                if (this.adrenaline >= total)
                {
                    level = i;
                }
            }
            return level;
        }
        #endregion
        #region Fields

        readonly AdrenalineConfig config;
        readonly int maxAdrenaline;
        int adrenaline = 0;

        #endregion
    }
}

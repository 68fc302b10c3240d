/*
 * Holds the adrenaline settings that AdrenalineSystem reads: the points in one gauge, the status
 * each hero gets on activation, the ordered steps and a starting value per difficulty.
 * AdrenalineSystem sums the steps into its maximum and starts from the first entry whose
 * difficulty mask has the chosen difficulty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core;
using Core.Interface;
using UnityEngine;
using Core.DataTypes;
using Core.Enum;
using Modules.Character;
using Modules.Sound;

namespace Modules.Adrenaline
{
    public class AdrenalineConfig : ScriptableObject
    {
        #region Serialized fields

        /// <summary>
        /// Must be above zero, since AdrenalineSystem divides the points by it to count gauges.
        /// </summary>
        [SerializeField] int xpPerGauge = 0;
        [SerializeField] List<AdrenalineStatusEntry> adrenalineStatus = null;
        [SerializeField] List<AdrenalineEntry> adrenalineSteps = null;
        [SerializeField] List<StartingAdrenalineEntry> adrenalineStartingValues = null;

        #endregion
        #region Public properties

        public int XpPerGauge => this.xpPerGauge;
        /// <summary>
        /// Each read wraps the list in a new read-only view, so callers cannot add or remove
        /// entries through it.
        /// </summary>
        public ReadOnlyCollection<AdrenalineStatusEntry> AdrenalineStatus => new ReadOnlyCollection<AdrenalineStatusEntry>(this.adrenalineStatus);
        public ReadOnlyCollection<AdrenalineEntry> AdrenalineSteps => new ReadOnlyCollection<AdrenalineEntry>(this.adrenalineSteps);
        /// <summary>
        /// Unlike the two properties above, this hands out the list itself.
        /// </summary>
        public List<StartingAdrenalineEntry> AdrenalineStartingValues => this.adrenalineStartingValues;

        #endregion
    }
    
    [System.Serializable]
    public class AdrenalineStatusEntry
    {
        #region Serialized fields
        
        [SerializeField, IdFromDatabase(typeof(EntityId))] EntityId heroId = default;
        [SerializeField, IdFromDatabase(typeof(StatusDataId))] StatusDataId adrenalineStatus = default;

        #endregion
        #region Public properties
        
        public EntityId HeroId => this.heroId;
        
        public StatusDataId AdrenalineStatus => this.adrenalineStatus;

        #endregion
    }
    
    /// <summary>
    /// Order matters: each step's threshold is its gauge count plus those of all earlier steps.
    /// </summary>
    [System.Serializable]
    public class AdrenalineEntry
    {
        #region Serialized fields
                
        [SerializeField] int gaugeCount = 0;
        [SerializeField] int adrenalineDuration = 0;

        #endregion
        #region Public properties

        public int GaugeCount => this.gaugeCount;
        public int AdrenalineDuration => this.adrenalineDuration;

        #endregion
    }
    
    [System.Serializable]
    public class StartingAdrenalineEntry
    {
        #region Serialized fields
        
        [SerializeField] int startValue = 0;
        /// <summary>
        /// BitMask lets one entry cover several difficulties; a difficulty covered by no entry
        /// makes the AdrenalineSystem constructor throw, since it uses First.
        /// </summary>
        [SerializeField, BitMask(typeof(EDifficulty))] EDifficulty difficulty = default;

        #endregion
        #region Public properties    

        public EDifficulty Difficulty => this.difficulty;
        
        public int StartValue => this.startValue;

        #endregion
        
    }
}

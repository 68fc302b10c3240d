/*
 * Holds the data AchievementModule matches against: each entry carries a Steam achievement id, and
 * the subclasses add the quest, the monster, or the hero and rarity to match. Lists are searched
 * or iterated, while the single entries are read directly, so each single entry must be set in the
 * asset before the module reaches its check.
 */
using System.Collections.Generic;
using Core;
using Core.DataTypes;
using Core.Enum;
using UnityEngine;

namespace Modules.Encounter
{
    public class AchievementModuleConfig : ScriptableObject
    {
        public List<QuestAchievementEntry> QuestAchievements => this.questAchievements;

        public AchievementEntry AllQuestsCompleteNormal => this.allQuestsCompleteNormal;
      
        public AchievementEntry AllQuestsCompleteHard => this.allQuestsCompleteHard;

        public AchievementEntry AllQuestsCompleteHorrific => this.allQuestsCompleteHorrific;

        public QuestAchievementEntry CompleteChallengeHero => this.completeChallengeHero;

        public List<MonsterDefeatedAchievementEntry> MonsterDefeatedAchievements => this.monsterDefeatedAchievements;

        public AchievementEntry First20DiceRoll => this.first20DiceRoll;

        /// <summary>
        /// Monster picks whose pounces are counted; Quest picks the completion that can unlock it.
        /// </summary>
        public MonsterQuestAchievementEntry KotharPounceChallenge => this.kotharPounceChallenge;
        
        /// <summary>
        /// AchievementModule reads only the id of this entry; its Quest is not compared anywhere in
        /// the module.
        /// </summary>
        public QuestAchievementEntry VegepygmyStunChallenge => vegepygmyStunChallenge;

        /// <summary>
        /// Each entry is retested on every armory unlock, so an entry whose pair is already
        /// complete is set again.
        /// </summary>
        public List<CraftingAchievementEntry> CraftingAchievements => craftingAchievements;

        public AchievementEntry FirstItemCrafted => firstItemCrafted;
            
        public AchievementEntry AllItemsCrafted => allItemsCrafted;
        
        #region Serialized Fields
        
        [SerializeField] List<QuestAchievementEntry> questAchievements = null;
        [SerializeField] List<MonsterDefeatedAchievementEntry> monsterDefeatedAchievements = null;
        [SerializeField] List<CraftingAchievementEntry> craftingAchievements = null;
        [SerializeField] AchievementEntry allQuestsCompleteNormal = null;
        [SerializeField] AchievementEntry allQuestsCompleteHard = null;
        [SerializeField] AchievementEntry allQuestsCompleteHorrific = null;
        [SerializeField] QuestAchievementEntry completeChallengeHero = null;
        [SerializeField] AchievementEntry first20DiceRoll = null;
        [SerializeField] MonsterQuestAchievementEntry kotharPounceChallenge = null;
        [SerializeField] QuestAchievementEntry vegepygmyStunChallenge = null;
        [SerializeField] AchievementEntry firstItemCrafted = null;
        [SerializeField] AchievementEntry allItemsCrafted = null;
        
        #endregion

    }

    [System.Serializable]
    public class AchievementEntry
    {
        /// <summary>
        /// Trimmed on every read, so spaces typed around the id in the inspector never reach Steam.
        /// </summary>
        public string AchievementId => this.achievementId.Trim();

        #region Serialized Fields

        [SerializeField] protected string achievementId = null;

        #endregion
    }

    /// <summary>
    /// Quest is matched against the completed quest's id in OnQuestCompleted.
    /// </summary>
    [System.Serializable]
    public class QuestAchievementEntry : AchievementEntry
    {
        public QuestId Quest => this.quest;

        #region Serialized Fields
        
        [SerializeField, IdFromDatabase(typeof(QuestId))] QuestId quest = default;

        #endregion
    }

    /// <summary>
    /// Matched against the defeated monster's Id when a monster is defeated.
    /// </summary>
    [System.Serializable]
    public class MonsterDefeatedAchievementEntry : AchievementEntry
    {
        public EntityId Monster => this.monster;

        #region Serialized Fields

        [SerializeField, IdFromDatabase(typeof(EntityId))] EntityId monster = default;

        #endregion
    }

    [System.Serializable]
    public class MonsterQuestAchievementEntry : AchievementEntry
    {
        public EntityId Monster => this.monster;
        
        public QuestId Quest => this.quest;

        #region Serialized Fields

        [SerializeField, IdFromDatabase(typeof(QuestId))] QuestId quest = default;
        [SerializeField, IdFromDatabase(typeof(EntityId))] EntityId monster = default;

        #endregion
    }

    /// <summary>
    /// Matched as one hero and rarity pair through IsAllUnlocked; unlike the module's all-items
    /// loop, no hero value is skipped here.
    /// </summary>
    [System.Serializable]
    public class CraftingAchievementEntry : AchievementEntry
    {
        public EHero Hero => this.hero;
        
        public ERarity Rarity => this.rarity;

        #region Serialized Fields

        [SerializeField] EHero hero = default;
        [SerializeField] ERarity rarity = default;

        #endregion
    }
}

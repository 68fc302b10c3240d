/*
 * Session state for the game: switching between menu, map, character selection and quest states,
 * quest objectives and completion events, gold, adrenaline, monster spawn probabilities,
 * difficulty, the current quest and its reward. Gold changes and completed objectives are
 * announced through events.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using Core.Enum;
using Modules.Adrenaline;
using Modules.Character;
using Modules.Quest;
using Modules.Reward;
using UnityEngine;

namespace Core.Interface
{
    public interface IGameSessionModule : IBaseModule, System.IDisposable
    {
        
        List<Objective> GetQuestObjectives();

        event System.Action OnGoldQuantityChangedEvent;
        /// <summary>
        /// Raised with the Objective that was completed.
        /// </summary>
        event System.Action<Objective> OnObjectiveComplete;

        #region States

        void EnterQuest();
        
        void RestartQuest();

        void EnterMainMenu();

        void EnterMap();

        void ReturnToMap();

        /// <summary>
        /// Takes the quest and difficulty chosen for character selection.
        /// </summary>
        void EnterCharacterSelection(QuestData data, EDifficulty difficulty);
        
        #endregion
        
        List<GameObject> SceneRootGameObjects { get; }

        #region Spawn

        ReadOnlyCollection<EntityProbabilityTable.EntityProbability> GetMonsterEntityProbability();
        
        #endregion

        #region Gold

        int GetGoldQuantity();
        
        #endregion

        #region Adrenaline

        /// <summary>
        /// Takes the BaseCharacter whose death is reported.
        /// </summary>
        void OnEnemyDeath(BaseCharacter source);

        int GetReservedAdrenaline();

        AdrenalineSystem.AdrenalineInfo GetAdrenalineInfo();

        void AddAdrenaline(int quantity);
        
        IEnumerator ActivateAdrenaline();

        void PreventEncounter();

        #endregion
        bool IsGameActive { get; }
        
        EDifficulty Difficulty { get; }
        
        QuestData CurrentQuestData { get; }
        bool IsEndlessMode { get; }
        
        QuestReward CurrentQuestReward { get; }
        
        /// <summary>
        /// A single integer multiplier exposed for the current quest.
        /// </summary>
        int QuestScalingMultiplier { get; }

        void StopMainMenuMusic();

        bool IsCurrentQuestTutorial { get; }
    }
}

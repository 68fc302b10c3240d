/*
 * Progression access: hero, player, quest, current-quest and endless progression objects,
 * difficulty configs, the finale quest, quest id listing, saving, and overall progression per save
 * slot.
 */
using Core.Enum;
using Modules.Progression;
using Core.DataTypes;
using System.Collections.Generic;

namespace Core.Interface
{
    public interface IProgressionModule : IBaseModule, System.IDisposable
    {
        IHeroesProgression HeroesProgression { get; }
        
        IPlayerProgression PlayerProgression { get; }

        IQuestProgression QuestProgression { get; }

        ICurrentQuestProgression CurrentQuestProgression { get; }
        
        IEndlessProgression EndlessProgression { get; }

        DifficultyConfig GetDifficultyConfig(EDifficulty difficulty);

        QuestId FinaleQuestId { get; }

        void SaveProgression();

        /// <summary>
        /// includeTutorial defaults to false.
        /// </summary>
        List<QuestId> GetAllQuestsIds(bool includeTutorial = false);
        float GetOverallProgression(ESlots slot);
    }
}

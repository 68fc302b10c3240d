using Core.DataTypes;
using Core.Enum;
using UnityEngine;

namespace Modules.Progression
{
    public interface IEndlessProgression
    {
        /// <summary>
        /// Records are keyed by hero count as well as quest, so the same quest keeps separate
        /// progress for each hero count.
        /// </summary>
        void RegisterNewProgression(int heroCount, QuestProgressionInfo info);
        QuestProgressionInfo GetProgression(int heroCount, QuestId id);

        /// <summary>
        /// The best results of the last registered run's hero count as they stood before that
        /// registration.
        /// </summary>
        QuestProgressionInfo PreviousProgression { get; }
        void SaveProgression();
        void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave);
    }
}

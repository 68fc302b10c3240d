using Core.DataTypes;
using Core.Enum;

namespace Modules.Progression
{

	public interface IQuestProgression
	{
		void RegisterNewProgression(QuestId id, QuestProgressionInfo info);

		QuestProgressionInfo GetProgression(QuestId id);

		/// <summary>
		/// The best results of the last registered quest as they stood before that registration.
		/// </summary>
		QuestProgressionInfo PreviousProgression { get; }

		bool IsQuestUnlocked(QuestId id);

		void SaveProgression();

        void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave);

		QuestId LastQuest { get; }
		int NbQuestCompleted { get; }

		/// <summary>
		/// Settable, unlike the other members, so callers can clear the flag after the animation.
		/// </summary>
		bool AnimateLastQuestNode { get; set; }

		void RegisterIntroScreenShown();

		/// <summary>
		/// Outro screens are tracked per difficulty, while the intro screen is tracked once.
		/// </summary>
		void RegisterOutroScreenShown(EDifficulty difficulty);

		bool IsIntroScreenShown();

		bool IsOutroScreenShown(EDifficulty difficulty);
	}
}

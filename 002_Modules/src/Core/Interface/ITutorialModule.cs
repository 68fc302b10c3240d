/*
 * Tutorial support: hints, popups, board arrows, UI focus, tutorial event notification, the
 * tutorial quest and its steps, completion tracking per step, skipping, and saving.
 */
using Core.DataTypes;
using Core.Enum;
using Modules.Tutorial;
using UnityEngine;

namespace Core.Interface
{
    public interface ITutorialModule : IBaseModule, System.IDisposable
    {
        event TutorialModule.OnTutorialEvent OnTutorialEventReceived;
        QuestId TutorialQuestId { get; }

        void DisplayHint(TutorialHintInfo info);

        void DisplayTutorialPopup(TutorialPopupInfo info);

        void DisplayBoardArrowIndicator(SquareId square);

        void ClearBoardArrowIndicators();
        
        void FocusOnUiElement(RectTransform rectT, bool displayArrow);

        void UnFocusOnUiElement();

        /// <summary>
        /// A coroutine, so the caller can wait while the event is handled.
        /// </summary>
        System.Collections.IEnumerator NotifyTutorialEvent(ETutorialEvent eventType);

        void PlayTutorialQuestSteps();

        void StopTutorialQuestSteps();

        bool IsTutorialCompleted(ETutorialSteps step);
        /// <summary>
        /// Returns a completion count per step, next to the boolean check above.
        /// </summary>
        int GetTutorialCompleteOccurence(ETutorialSteps step);

        void NotifyTutorialCompleted(ETutorialSteps step);

        void SkipTutorial();
        
        void SaveProgression();

        /// <summary>
        /// Matches the slot and SlotSave signature of the save module's OnSlotLoadedEvent.
        /// </summary>
        void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave);
        bool IsTutorialInProgress();
    }
}

/*
 * Loads and shows the choice popup, waits each frame until the popup reports a choice through a
 * callback, unloads it, and then runs the effect tied to that choice.
 */
namespace Modules.Effect
{
    using Core.Enum;
    using Core.Interface;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Does a choice between two effects
    /// </summary>
    /// <seealso cref="Modules.Effect.BaseEffect" />
    public class ItsQuietChoiceEffect : BaseEffect
    {
        [SerializeField]
        private BaseEffect encounterChoiceEffect;

        [SerializeField]
        private BaseEffect monsterChoiceEffect;

        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            IScreenModule screenModule = GameEngine.Module<IScreenModule>();

            yield return screenModule.LoadScreen(EScreen.ItsQuietPopup);

            // show popup and wait choice
            var popupChoice = ItsQuiet_Choice.Monster;
            var choiceDone = false;

            System.Action<ItsQuiet_Choice> choiceCallBack = (choice) =>
            {
                popupChoice = choice;
                choiceDone = true;
            };

            ItsQuietPopupInfo popupInfo = new ItsQuietPopupInfo(choiceCallBack);

            yield return screenModule.ShowScreen(EScreen.ItsQuietPopup, popupInfo);

            // Polls every frame; the coroutine stays here until the popup invokes the callback.
            while (!choiceDone) { yield return null; }

            // The popup is unloaded before the chosen effect starts, so that effect runs with the
            // popup gone.
            screenModule.UnloadScreen(EScreen.ItsQuietPopup);


            // A choice other than Monster or Encounter runs no effect.
            if (popupChoice == ItsQuiet_Choice.Monster)
            {
                yield return monsterChoiceEffect.PerformEffect(args);
            }
            else if (popupChoice == ItsQuiet_Choice.Encounter)
            {
                yield return encounterChoiceEffect.PerformEffect(args);
            }
        }
    }
}

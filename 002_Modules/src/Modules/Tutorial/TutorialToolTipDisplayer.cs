#region Usings

using System;
using Core.Enum;
using Core.Interface;
using I2.Loc;
using TMPro;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    /// <summary>
    /// A tutorial hint placed on a UI element. Each display counts one occurrence of its tutorial
    /// step; the hint stays until its close button is clicked.
    /// </summary>
    public class TutorialToolTipDisplayer : MonoBehaviour
    {
        #region Serialized Editor Variables
        [SerializeField]
        private ETutorialSteps tutorialStep;
        [SerializeField]
        private GameObject toolTip;
        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private TextMeshProUGUI text;
        [SerializeField, LocId]
        private string titleLocId;
        [SerializeField, LocId]
        private string textLocId;
        #endregion

        #region Variables
        private Func<string, string> titleFormat = s => s;
        private Func<string, string> textFormat = s => s;
        #endregion

        #region Methods
        /// <summary>
        /// The formats receive the translated texts, and apply to every later display.
        /// </summary>
        public void InitFormating(Func<string, string> titleFormat, Func<string, string> textFormat)
        {
            this.titleFormat = titleFormat;
            this.textFormat = textFormat;
        }

        /// <summary>
        /// With checkCompletion, a completed step shows nothing; callers that decide on the step
        /// themselves pass false.
        /// </summary>
        public void DisplayToolTip(bool checkCompletion = true)
        {
            ITutorialModule tutorialModule = GameEngine.Module<ITutorialModule>();
            if (checkCompletion && tutorialModule.IsTutorialCompleted(tutorialStep))
                return;

            title.text = titleFormat(LocalizationManager.GetTermTranslation(titleLocId));
            text.text = textFormat(LocalizationManager.GetTermTranslation(textLocId));
            toolTip.SetActive(true);

            tutorialModule.NotifyTutorialCompleted(tutorialStep);
        }

        public void OnCloseClick()
        {
            toolTip.SetActive(false);
        }
        #endregion
    }
}

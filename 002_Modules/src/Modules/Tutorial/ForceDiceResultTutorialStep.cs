/*
 * Tutorial step that forces the outcome of dice rolls by writing the static DiceRoller hack
 * fields. Disabled turns forcing off, while Miss, Hit or Critical turn it on with the matching hit
 * result. The setting persists after the step ends, until another such step or
 * StopTutorialQuestSteps changes it.
 */
#region Usings

using System.Collections;
using Core.Enum;
using Modules.Tutorial;
using UnityEngine;
#endregion

namespace Modules.Tutorial
{
    public class ForceDiceResultTutorialStep : BaseTutorialStep
    {
        #region Enum
        public enum EDiceHackMode
        {
            Disabled = 0,
            Miss = 1,
            Hit = 2,
            Critical = 3
        }
        #endregion

        #region Serialized Editor Variables
        [SerializeField]
        private EDiceHackMode resultMode;
        #endregion

        #region Methods
        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            DiceRoller.diceHackActive = resultMode != EDiceHackMode.Disabled;

            // Disabled has no case, so hackResult keeps its last value while diceHackActive is
            // false.
            switch (resultMode)
            {
                case EDiceHackMode.Miss:
                    DiceRoller.hackResult = EHitResult.Miss;
                    break;

                case EDiceHackMode.Hit:
                    DiceRoller.hackResult = EHitResult.Hit;
                    break;

                case EDiceHackMode.Critical:
                    DiceRoller.hackResult = EHitResult.CriticalHit;
                    break;
            }

            yield break;
        }
        #endregion
    }
}

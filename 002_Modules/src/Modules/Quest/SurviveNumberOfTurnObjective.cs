/*
 * Progression objective that adds one and checks completion on each villain phase reported, and
 * ignores all other phases.
 */
using Modules.GamePhases;

namespace Modules.Quest
{
    public class SurviveNumberOfTurnObjective : ProgressionObjective
    {
        public void UpdateObjective(IPhase phase)
        {
            if (phase is VilainPhase)
            {
                CurrentProgression++;
                ValidateCompletion();
            }
        }
    }
}

/*
 * Tutorial steps numbered in order from TutorialQuestComplete = 0.
 */
namespace Core.Enum
{
    public enum ETutorialSteps
    {
        TutorialQuestComplete,
        MapRevealed,
        SkipProposed,
        ArmoryHint,
        XpBarHint,
        HealingSurgeHint,
        UsePotionHint,
        ShowTeamSlot
    }
}

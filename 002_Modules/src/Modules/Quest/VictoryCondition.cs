/*
 * Abstract base for quest victory conditions, whose subclasses implement CheckResolution.
 */
namespace Modules.Quest
{
    public abstract class VictoryCondition : QuestResolutionCondition, IQuestResolutionCondition
    {
        public abstract override void CheckResolution();
    }
}

/*
 * Conditional reward type that adds nothing to the base reward id.
 */
namespace Modules.Quest
{
    public class HealingSurgeConditionalReward : ConditionalReward
    {
    }
}

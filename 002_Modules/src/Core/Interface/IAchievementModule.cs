/*
 * Achievement module contract. It receives quest completions, dice rolls and a challenge success,
 * and keeps a Kothar pounce counter that can be reset and incremented per source entity.
 */
using Core.DataTypes;
using Core.Enum;

namespace Core.Interface
{
    public interface IAchievementModule : IBaseModule
    {
        void OnQuestCompleted(QuestId id);

        void ResetKotharPounceCount();
        void IncrementKotharPounceCount(IEntity source);

        void SucceedVegepygmyChallenge();

        void CheckDiceRollAchievement(int diceRoll);
    }
}

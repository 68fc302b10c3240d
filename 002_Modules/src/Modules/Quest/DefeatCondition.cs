/*
 * Abstract base for quest defeat conditions, whose subclasses must implement CheckResolution.
 */
using Core.DataTypes;
using Core.Enum;
using UnityEngine;

namespace Modules.Quest
{
    public abstract class DefeatCondition : QuestResolutionCondition, IQuestResolutionCondition
    {
        public abstract override void CheckResolution();
    }
}

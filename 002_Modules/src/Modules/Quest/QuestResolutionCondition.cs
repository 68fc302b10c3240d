/*
 * Abstract base component for quest resolution checks, shared by victory and defeat conditions.
 */
using UnityEngine;

namespace Modules.Quest
{
    public abstract class QuestResolutionCondition : MonoBehaviour, IQuestResolutionCondition
    {
        public abstract void CheckResolution();

    }
}

/*
 * Abstract base for quest prerequisites, each of which reports through ValidateCondition whether
 * it holds.
 */
using UnityEngine;

namespace Modules.Quest
{
    public abstract class Prerequisite : MonoBehaviour, IPrerequisite
    {

        public abstract bool ValidateCondition();
    }
}

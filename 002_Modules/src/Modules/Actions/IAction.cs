/*
 * A single parameterless action, run by calling PerformAction.
 */
using UnityEngine;

namespace Modules.Actions
{
    public interface IAction
    {
        void PerformAction();
    }

}

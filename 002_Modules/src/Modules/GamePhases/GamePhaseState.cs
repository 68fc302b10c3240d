/*
 * Abstract phase state with Enter and Exit hooks and OnEnter and OnExit events initialized to
 * empty delegates.
 */
using System;

namespace Modules.GamePhases
{
    public abstract class GamePhaseState
    {
        public abstract void Enter();

        public abstract void Exit();

        public event Action OnEnter = delegate { };

        public event Action OnExit = delegate { };
    }
}

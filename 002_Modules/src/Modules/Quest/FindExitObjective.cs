/*
 * Progression objective for finding an exit tile. Creating a tile of the configured design sets
 * exitFound and adds one to progression. When returnToStartingTile is set, each villain phase
 * after the exit is found adds one more while all heroes stand on the starting tile. Each villain
 * phase also counts one turn, and reaching the limit sets GameOver.
 */
using System;
using Core.DataTypes;
using I2.Loc;
using Modules.Board;
using Modules.GamePhases;
using UnityEngine;

namespace Modules.Quest
{
    public class FindExitObjective : ProgressionObjective
    {
        [SerializeField]
        private bool returnToStartingTile;
        [SerializeField, IdFromDatabase(typeof(TileDesignId))]
        private TileDesignId tileType;
        
        /// <summary>
        /// A negative value means there is no turn limit. For example, 3 sets GameOver on the third
        /// villain phase, because the counter is incremented before the comparison.
        /// </summary>
        [SerializeField] 
        private int maxNumberOfTurn = -1;
        private int curNumberOfTurn;
        private bool exitFound;


        public TileDesignId TileType
        {
            get { return tileType; }
        }

        public void UpdateObjective(TileCreated tileCreated, bool isStartingTile)
        {
            if (tileCreated.Id.Equals(tileType))
            {
                exitFound = true;
                CurrentProgression++; 

                ValidateCompletion();
            }
        }
        
        public void UpdateObjective(IPhase phase)
        {
            if (phase is VilainPhase)
            {
                var gamePhaseModule = GameEngine.Module<IGamePhasesModule>();

                ++curNumberOfTurn;
                // This check is repeated every villain phase, so each phase the heroes spend on
                // the start after finding the exit adds another point.
                if (returnToStartingTile && exitFound && gamePhaseModule.AreAllHeroOnStartingTile())
                {
                    CurrentProgression++;

                    ValidateCompletion();
                }

                if (maxNumberOfTurn >= 0 && curNumberOfTurn >= maxNumberOfTurn)
                {
                    // Only the flag is set here, and the phase module acts on it.
                    gamePhaseModule.GameOver = true;
                }
            }
        }
    }
}

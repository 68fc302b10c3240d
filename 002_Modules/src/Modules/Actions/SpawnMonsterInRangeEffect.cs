/*
 * Spawns a fixed monster type on a random square reachable from the effect source, without
 * assigning it to any hero. The search starts at spawnRange and widens by one unit after each
 * empty result, giving up once the range reaches 4; with the default range of 1 it tries 1, 2 and
 * 3. The spawn callback is null, so this code registers the new entity nowhere.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using Modules.Character;
using Modules.Effect;
using Modules.GamePhases;
using UnityEngine;

namespace Modules.Actions
{

    public class SpawnMonsterInRangeEffect : BaseEffect
    {
        [IdFromDatabase(typeof(EntityId))]
        [SerializeField]
        private EntityId entityId;

        [SerializeField]
        private PathfindingRange spawnRange = new PathfindingRange(1, EDistanceUnit.Square);

        private IBoardModule boardModule;
        private IGamePhasesModule gamePhasesModule;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            boardModule = GameEngine.Module<IBoardModule>();
            gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
            var sourceSquareId = boardModule.GetSquareIdFromEntity(args.Source);

            List<SquareId> availableSquares = new List<SquareId>();
            PathfindingRange currentRange = new PathfindingRange(spawnRange.amount, spawnRange.unit);
            while (availableSquares.Count <= 0 && currentRange.amount < 4)
            {
                // Unlike the other spawn effects, this one does not check that the source is a
                // character or that it is alive before searching.
                availableSquares = boardModule.GetAvailableSquaresForMovement(args.Source, sourceSquareId, currentRange, null, true, true);
                if (availableSquares.Count > 0)
                {
                    SquareId chosenSquare = availableSquares[Random.Range(0, availableSquares.Count)];
                    yield return gamePhasesModule.SpawnEntity(entityId, chosenSquare, null);
                }
                else
                {
                    currentRange.amount++;
                }
            }


            yield return null;
        }
    }

}

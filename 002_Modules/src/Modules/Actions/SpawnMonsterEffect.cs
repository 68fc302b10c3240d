/*
 * Spawns one monster on a random free square near either the source or the target of the effect,
 * then links it to the current hero or leaves it unlinked. PerformEffect acts only when the chosen
 * entity is a living BaseCharacter. It searches the squares that character could move to, widening
 * the range until some are found, and spawns there; the spawn callback decides who owns the new
 * monster. GetMonsterId chooses the monster type and falls back to defaulEntity.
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
    public class SpawnMonsterEffect : BaseEffect
    {
        [SerializeField]
        private EBaseEffectTarget entity;

        [IdFromDatabase(typeof(EntityId))]
        [SerializeField]
        private EntityId defaulEntity;

        [SerializeField]
        private bool forceDefault;

        [SerializeField]
        private bool addMonsterToPlayer;

        [SerializeField]
        private List<EntityId> forbiddenMonsters;

        /// <summary>
        /// Starting search range. The loop in PerformEffect widens it by one unit at a time but
        /// stops before 4, so a starting amount of 4 or more never spawns anything.
        /// </summary>
        [SerializeField]
        private PathfindingRange spawnRange = new PathfindingRange(1, EDistanceUnit.Square);

        private IBoardModule boardModule;
        private IGamePhasesModule gamePhasesModule;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            boardModule = GameEngine.Module<IBoardModule>();
            gamePhasesModule = GameEngine.Module<IGamePhasesModule>();

            List<SquareId> availableSquares = new List<SquareId>();
            IEntity target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
            var sourceSquareId = boardModule.GetSquareIdFromEntity(target);
            var character = target as BaseCharacter;

            if (character != null && !character.IsDead())
            {
                // Works on a new range so the widening below does not alter spawnRange. Example:
                // an amount of 1 tries ranges 1, 2 and 3, and if all of them come back empty
                // nothing spawns.
                PathfindingRange currentRange = new PathfindingRange(spawnRange.amount, spawnRange.unit);
                while (availableSquares.Count <= 0 && currentRange.amount < 4)
                {
                    availableSquares =
                        boardModule.GetAvailableSquaresForMovement(character, sourceSquareId, currentRange, null, true, true);
                    if (availableSquares.Count > 0)
                    {
                        // Random.Range with int arguments excludes the upper bound, so any index
                        // from 0 to Count - 1 can be picked. The loop then ends because
                        // availableSquares is no longer empty.
                        var chosenSquare = availableSquares[Random.Range(0, availableSquares.Count)];

                        yield return gamePhasesModule
                            .SpawnEntity(GetMonsterId(),
                                chosenSquare,
                                (IEntity newEntity) =>
                                {
                                    if (addMonsterToPlayer)
                                    {
                                        gamePhasesModule.AddMonsterToCurrentHero(new List<IEntity>() { newEntity });
                                    }
                                    else
                                    {
                                        // Unlinked monsters that are BaseMonster are also given
                                        // EHero.None, so they carry no hero assignment.
                                        gamePhasesModule.AddMonsterToUnlinked(newEntity);
                                        if (newEntity is BaseMonster)
                                        {
                                            (newEntity as BaseMonster).AssignHero(Core.Enum.EHero.None);
                                        }
                                    }
                                });
                    }
                    else
                    {
                        currentRange.amount++;
                    }
                }
            }

            yield return null;
        }
        
        /// <summary>
        /// Follows the same fallback rules as the conditional spawn effect: forceDefault, an empty
        /// result or an invalid first id all return defaulEntity.
        /// </summary>
        private EntityId GetMonsterId()
        {
            if (forceDefault)
            {
                return defaulEntity;
            }
            var monsterIds = GameEngine.Module<IGamePhasesModule>().GetMonstersToSpawn(1, forbiddenMonsters);
            if (monsterIds.Count < 1 || monsterIds[0] == EntityId.Invalid)
            {
                return defaulEntity;
            }
            else
            {
                return monsterIds[0];
            }
        }
    }
}

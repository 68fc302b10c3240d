/*
 * Spawns a monster on a board square that holds an entity matching one of the configured
 * validation blocks, as long as no character stands there. PerformEffect runs only when the chosen
 * source or target is a living BaseCharacter. It gathers candidate squares block by block and
 * drops every square occupied by a BaseCharacter. It then takes the first remaining square,
 * resolves the monster type if none is set, and spawns with a callback that links the monster to
 * the current hero or to the unlinked group.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Behaviours;
using Modules.Board;
using Modules.Character;
using Modules.Effect;
using Modules.GamePhases;
using UnityEngine;

namespace Modules.Actions
{
    public class SpawnMonsterOnSpecialSquareEffect : BaseEffect
    {
        [SerializeField]
        private EBaseEffectTarget entity;

        [IdFromDatabase(typeof(EntityId))]
        [SerializeField]
        private EntityId entityId;

        [SerializeField]
        private bool addMonsterToPlayer;

        [SerializeField]
        private List<TargetValidationBlock> validations;

        private IBoardModule boardModule;
        private IGamePhasesModule gamePhasesModule;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            boardModule = GameEngine.Module<IBoardModule>();
            gamePhasesModule = GameEngine.Module<IGamePhasesModule>();

            List<SquareId> availableSquares = new List<SquareId>();
            IEntity target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
            var character = target as BaseCharacter;

            if (character != null && !character.IsDead())
            {
                foreach (TargetValidationBlock targetValidation in validations)
                {
                    var squares = boardModule.GetAllSquaresWithEntity(targetValidation.EntityValidation, null);
                    // Elements are removed from the list while it is being walked. The --i keeps
                    // the index on the element that slid into the removed slot, and the break
                    // leaves the entity loop as soon as one character is found.
                    for (var i = 0; i < squares.Count; ++i)
                    {
                        var square = squares[i];
                        var entities = boardModule.GetEntityOnSquare(square);
                        foreach (var o in entities)
                        {
                            if (o is BaseCharacter)
                            {
                                squares.Remove(square);
                                --i;
                                break;
                            }
                        }
                    }

                    availableSquares.AddRange(squares);
                }

                if (availableSquares.Count > 0)
                {
                    // The first candidate is used, so the order of validations and of the board
                    // module's results decides the spot; duplicates across blocks do not change
                    // the outcome.
                    SquareId chosenSquare = availableSquares[0];

                    // When entityId is unset, one monster is requested from the game phases
                    // module. The result is written back into the field, so later runs of this
                    // same instance reuse that type.
                    if (entityId == EntityId.Invalid)
                    {
                        var monsterIds = gamePhasesModule.GetMonstersToSpawn(1);
                        if (monsterIds.Count > 0)
                        {
                            entityId = monsterIds[0];
                        }
                    }

                    // If no id could be found, the effect ends without spawning.
                    if (entityId != EntityId.Invalid)
                    {
                        yield return gamePhasesModule
                            .SpawnEntity(entityId,
                                chosenSquare,
                                (IEntity newEntity) =>
                                {
                                    if (addMonsterToPlayer)
                                    {
                                        gamePhasesModule.AddMonsterToCurrentHero(new List<IEntity>() { newEntity });
                                    }
                                    else
                                    {
                                        gamePhasesModule.AddMonsterToUnlinked(newEntity);
                                    }
                                });
                    }
                }
            }

            yield return null;
        }
    }
}

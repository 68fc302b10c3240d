/*
 * Spawns one monster on the square of an entity found from the effect source, and hands that
 * monster to the current hero. PerformEffect searches the board around the source's square with
 * the configured validations and does nothing when no entity matches. When one matches, it can
 * first move the camera onto that entity. It then waits for the spawn coroutine and registers the
 * new entity only afterwards, because the reference is filled in by the spawn callback.
 * GetMonsterId decides which monster type is spawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using Modules.Camera;
using Modules.Character;
using Modules.Effect;
using Modules.GamePhases;
using UnityEngine;

namespace Modules.Actions
{
    public class SpawnMonsterConditionnalEffect : BaseEffect
    {
        [Header("General")]
        [IdFromDatabase(typeof(EntityId))]
        [SerializeField]
        private EntityId defaultMonsterId;

        [SerializeField]
        private bool forceDefault;

        [SerializeField]
        private List<TargetValidation> validations;

        [SerializeField]
        private List<EntityId> forbiddenMonsters;

        [Header("Camera Focus")]
        [SerializeField]
        private bool focusCamera;

        /// <summary>
        /// Used only by FocusCamera, where it is passed unchanged into the camera position context
        /// together with speed, so it has no effect when focusCamera is false.
        /// </summary>
        [SerializeField]
        private bool isInstant;

        [SerializeField]
        private int speed;

        private IBoardModule boardModule;
        private IGamePhasesModule gamePhasesModule;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            boardModule = GameEngine.Module<IBoardModule>();
            gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
            var sourceSquareId = boardModule.GetSquareIdFromEntity(args.Source);
            var target = boardModule.SearchForEntity(args.Source, sourceSquareId, validations, true, null, true);
            if (target != null)
            {
                if (focusCamera)
                {
                    yield return FocusCamera(target.Entity);
                }

                IEntity entity = null;
                var targetSquare = boardModule.GetSquareIdFromEntity(target.Entity);
                // The callback stores the spawned entity in the local variable;
                // AddMonsterToCurrentHero runs after this yield so that it sees that value instead
                // of null.
                yield return gamePhasesModule.SpawnEntity(GetMonsterId(), targetSquare, e => { entity = e; });

                gamePhasesModule.AddMonsterToCurrentHero(new List<IEntity>() { entity });
            }
        }

        /// <summary>
        /// Picks the monster type. forceDefault returns defaultMonsterId at once. Otherwise one id
        /// is requested from the game phases module with forbiddenMonsters excluded, and the
        /// default is used when the list is empty or its first entry is EntityId.Invalid.
        /// </summary>
        private EntityId GetMonsterId()
        {
            if (forceDefault)
            {
                return defaultMonsterId;
            }

            var monsterIds = GameEngine.Module<IGamePhasesModule>().GetMonstersToSpawn(1, forbiddenMonsters);
            if (monsterIds.Count < 1 || monsterIds[0] == EntityId.Invalid)
            {
                return defaultMonsterId;
            }
            else
            {
                return monsterIds[0];
            }
        }

        private IEnumerator FocusCamera(IEntity target)
        {
            var cameraModule = GameEngine.Module<ICameraModule>();
            var targetPos = target.Position;
            var cameraContext = new CameraPositionContext(isInstant, targetPos, speed);
            yield return cameraModule.SetPositionContext(cameraContext);
        }
    }
}

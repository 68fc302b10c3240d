/*
 * Runs the hero placement phase. On entry it locks camera movement, applies the positioning
 * ambience and asks the phases module to create the heroes. It then puts each hero on a random
 * free spawner square and focuses the camera on the first hero. Placement needs both the starting
 * tile and the heroes, each marked by its own flag; whichever step finishes second places the
 * heroes and clears both flags. ExitPhase undoes the entry: it removes the path container, starts
 * the quest timer and releases the camera lock.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;
using Modules.Board;
using Modules.Character;

namespace Modules.GamePhases
{
    public class HeroPositioningPhase : Phase
    {
        private IBoardModule boardModule;
        private GameObject moveGizmo;

        /// <summary>
        /// Set once the hero list is read from the module; works together with startingTileReady.
        /// </summary>
        private bool heroesReadyToPlace;
        private bool startingTileReady;

        private List<BaseHero> heroToPlace = new List<BaseHero>();

        public HeroPositioningPhase(IGamePhasesModule gamePhasesModule)
            : base(gamePhasesModule)
        {
            this.boardModule = GameEngine.Module<IBoardModule>();
        }

        override public IEnumerator EnterPhase()
        {
            // base.EnterPhase marks the phase active before any setup runs.
            yield return base.EnterPhase();

			GameEngine.Module<ICameraModule>().ToggleAllCameraMovementLock(true);
            // Runs synchronously before the heroes exist, so in this order it only sets
            // startingTileReady, and placement happens later in EnterPhase_Internal.
            StartingTileReady();

            Modules.Ambience.IAmbienceModule ambienceModule = GameEngine.Module<Modules.Ambience.IAmbienceModule>();
            ambienceModule.ApplyAmbience("PositioningPhase");

            yield return GameEngine.CoroutineRunner.Invoke(EnterPhase_Internal());
        }

        private IEnumerator EnterPhase_Internal()
        {
            // HeroToPlace is read only after this routine has finished.
            yield return GameEngine.CoroutineRunner.Invoke(this.gamePhasesModule.CreateHeroesWithInitiative());

            heroToPlace = this.gamePhasesModule.HeroToPlace;

            heroesReadyToPlace = true;

            if (startingTileReady)
            {
                yield return PlaceHeroes();
                heroesReadyToPlace = startingTileReady = false;
			}

			// Heroes must hold at least one hero, or the index throws.
			yield return gamePhasesModule.FocusCameraOnPosition(gamePhasesModule.Heroes[0].Position);
        }

        /// <summary>
        /// Uses the same selection as HeroPositioningUtil: spawner squares with no monster, hero or
        /// villain, one random square per hero, each removed once used. The list is emptied at the
        /// end, so a second call places nobody.
        /// </summary>
        private IEnumerator PlaceHeroes()
        {
            TargetValidation validation = new TargetValidation(EEntityType.HeroSpawner);
            List<TargetValidation> validations = new List<TargetValidation> { validation }; 
            List<SquareId> squareIds = boardModule.GetAllSquaresWithEntity(validations, null);
            List<SquareId> finalIds = new List<SquareId>();

            foreach (SquareId squareId in squareIds)
            {
                if (SquareIsValidForHeroSpawn(squareId))
                {
                    finalIds.Add(squareId);
                }
            }

            foreach (BaseHero hero in heroToPlace)
            {
                int randomId = Random.Range(0, finalIds.Count - 1);
                SquareId squareId = finalIds[randomId];

                Vector3 pos = boardModule.GetPositionFromSquareId(squareId);
                hero.Position = pos;
                
                yield return GameEngine.CoroutineRunner.Invoke(PlaceHeroOnSquare(hero, squareId));

                finalIds.Remove(squareId);
            }

            heroToPlace.Clear();
        }

        override public IEnumerator ExitPhase()
        {
            if (moveGizmo != null)
            {
                Object.Destroy(moveGizmo);
            }
            moveGizmo = null;

            // Starts the current quest timer as the phase ends.
            GameEngine.Module<IProgressionModule>().CurrentQuestProgression.StartTimer(false);

			// Releases the lock taken in EnterPhase.
			GameEngine.Module<ICameraModule>().ToggleAllCameraMovementLock(false);

            yield return base.ExitPhase();
        }

        private void StartingTileReady()
        {
            // The container is destroyed in ExitPhase.
            moveGizmo = new GameObject("PathContainer");
            startingTileReady = true;
            if (heroesReadyToPlace)
            {
                PlaceHeroes();
                heroesReadyToPlace = startingTileReady = false;
            }
            // Not waited on, so entry goes on while this routine waits for the heroes.
            GameEngine.CoroutineRunner.Invoke(SetCameraPosition());
        }

        private IEnumerator SetCameraPosition()
        {
            // Polls once per frame until the module has at least one hero.
            while (gamePhasesModule.Heroes.Count <= 0)
            {
                yield return null;
            }

            gamePhasesModule.FocusCameraOnPosition(gamePhasesModule.Heroes[0].Position);
        }

        private bool SquareIsValidForHeroSpawn(SquareId squareId)
        {
            bool noOtherEntityTypeThanHeroSpawner = true;
            bool hasHeroSpawner = false;
            ReadOnlyCollection<IEntity> entities = boardModule.GetEntityOnSquare(squareId);

            foreach (IEntity entity in entities)
            {
                if (entity.Type == EEntityType.HeroSpawner)
                {
                    hasHeroSpawner = true;
                }
                else if((entity.Type == EEntityType.Monster) || (entity.Type == EEntityType.Hero) || (entity.Type == EEntityType.Villain))
                {
                    noOtherEntityTypeThanHeroSpawner = false;
                    break;

                }
            }

            return noOtherEntityTypeThanHeroSpawner && hasHeroSpawner;
        }

        private IEnumerator PlaceHeroOnSquare(BaseHero hero, SquareId squareId)
        {
            // The visual is added before spawning. The rotation is set last, after both routines
            // finish, and turns the hero to -180 degrees around the vertical axis.
            yield return hero.AddVisual();
            System.Func<IEnumerator> routine = boardModule.SpawnEntityOnSquare(squareId, hero);
            if (routine != null) yield return routine();
            hero.Transform.eulerAngles = new Vector3(0, -180, 0);
        }

        void AllHeroPlaced()
        {
            // Lets the phases module accept a confirm.
            this.gamePhasesModule.CanConfirm = true;
        }
    }
}

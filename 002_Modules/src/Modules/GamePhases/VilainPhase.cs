/*
 * Runs the villain phase. After entry it may draw and play an encounter for the current hero, then
 * switches the HUD to the villain phase, runs the routine given at construction and builds the
 * monster list. Bosses act first, one after another, then monsters; each turn starts, and the next
 * one begins only when the acting entity raises MonsterTurnOver, which the done handlers catch.
 * Once every entity has acted, all activations are ended and the module moves to Game_Over or
 * Hero_Phase. ForceCancelPhase stops the chain through a shared flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;
using Modules.Ambience;
using Modules.Character;
using Modules.Encounter;
using Modules.Entity;
using Modules.Tutorial;
using Core;
using Modules.Camera;
using Modules.Board;

namespace Modules.GamePhases
{
    public class VilainPhase : Phase 
    {
        /// <summary>
        /// Runs after the HUD switches to the villain phase and before the monster list is built.
        /// </summary>
        private Func<IEnumerator> prePhaseRoutine;
        /// <summary>
        /// Static, so every instance shares it; raised whenever the monster list is rebuilt or
        /// extended.
        /// </summary>
        public static event Action OnMonstersListReady = delegate { };

        private bool forceCancelPhase;

        /// <summary>
        /// -1 means no boss has started yet; StartNextBossTurn increments the index before using
        /// it.
        /// </summary>
        private int bossIndex = -1;
        /// <summary>
        /// Set once the boss index passes the last boss; StartPhase waits on it.
        /// </summary>
        private bool bossTurnsDone;

        private List<IEntity> bossesVillainPhase = new List<IEntity>();
        public List<IEntity> BossesVillainPhase { get { return bossesVillainPhase; } }

        private int monsterIndex = -1;

        private List<IEntity> monstersVilainPhase = new List<IEntity>();
        public List<IEntity> MonstersVilainPhase { get { return monstersVilainPhase; } }

        public VilainPhase(IGamePhasesModule gamePhasesModule, List<IEntity> bosses, Func<IEnumerator> prePhaseRoutine)
            : base(gamePhasesModule)
        {
            this.prePhaseRoutine = prePhaseRoutine;
            // The caller's list is kept by reference.
            this.bossesVillainPhase = bosses;
        }

        override public IEnumerator EnterPhase()
        {
            yield return base.EnterPhase();

            IAmbienceModule ambienceModule = GameEngine.Module<IAmbienceModule>();
            ambienceModule.ApplyAmbience("VillainPhase");

            GameEngine.Module<IAchievementModule>().ResetKotharPounceCount();

            // Not yielded: StartPhase runs on its own, so EnterPhase ends before the encounter and
            // the turns happen.
            GameEngine.CoroutineRunner.Invoke(StartPhase());
        }

        override public IEnumerator ExitPhase()
        {
            yield return base.ExitPhase();
        }

        public override IEnumerator ForceCancelPhase()
        {
            // The flag is set first so the wait loop in StartPhase and the next
            // StartNextMonsterTurn stop; then every entity's activation is ended.
            forceCancelPhase = true;
            yield return base.ForceCancelPhase();
            yield return NotifyTurnEnding();
        }

        private IEnumerator StartPhase()
        {
            HudScreen hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);

            if (!gamePhasesModule.SkipEncounter)
            {
                //play encounter on a normal tile, or on a hard tile found in the exploration phase
                if (!gamePhasesModule.TileFoundInExplorationPhase || gamePhasesModule.LastCreatedTiles.Difficulty == ETileDifficulty.Hard)
                {
                    // Example: a tile found in exploration with Hard difficulty gives true, and a
                    // tile not found in exploration gives false. An explored tile that is not Hard
                    // never reaches this line.
                    bool isHardTile = gamePhasesModule.TileFoundInExplorationPhase && gamePhasesModule.LastCreatedTiles.Difficulty == ETileDifficulty.Hard;
                    if (!gamePhasesModule.IsEncounterSpawnCanceled(isHardTile))
                    {
                        IEncounterRequest encounterRequest = GameEngine.Module<IEncounterModule>().DrawEncounter(CurrentHero);
                        // Waits until the request holds its encounter.
                        yield return encounterRequest;
                        IEncounter encounter = encounterRequest.encounter;
                        hudScreen.SetEncounterPanel(encounter, CurrentHero);


                        yield return GameEngine.CoroutineRunner.Invoke(hudScreen.SetPhase(EPhase.Encounter_Phase));
                        yield return PlayEncounterSequence(encounter);
                    }
                }

            }
            yield return GameEngine.CoroutineRunner.Invoke(hudScreen.SetPhase(EPhase.Villain_Phase));
            hudScreen.ToggleCharacterHud(false);

            // The stored factory is invoked and its routine waited on.
            yield return prePhaseRoutine();

            // The list is built for the current hero, and both indexes return to -1 so every phase
            // starts with the first entity.
            CreateMonsterListVilainPhase();
            monsterIndex = -1;
            bossIndex = -1;
            bossTurnsDone = false;

            if (bossesVillainPhase.Count > 0)
            {
                // Later bosses are started from OnBossTurnDone; the monster turns below wait
                // until every boss turn is over.
                yield return StartNextBossTurn();
                // Polls once per frame; a cancel also ends the wait.
                while (!bossTurnsDone && !forceCancelPhase)
                {
                    yield return null;
                }
            }

            if (monstersVilainPhase.Count > 0)
            {
                // Only the first monster turn starts here. Later turns are chained from
                // OnMonsterTurnDone, so StartPhase returns while monsters are still acting.
                yield return StartNextMonsterTurn();
            }
            else
            {
                if (!forceCancelPhase)
                {
                    yield return NotifyTurnEnding();
                    // With no monsters, a one-second pause follows the end notifications before
                    // the next phase is set.
                    yield return new WaitForSeconds(1f);
                        if (gamePhasesModule.GameOver)
                        {
                            GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Game_Over));
                        }
                        else
                        {
                            GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Hero_Phase));
                        }
                    
                }
            }
        }

        private IEnumerator PlayEncounterSequence(IEncounter encounter)
        {
            // The HUD callback writes both flags; the loop below polls until waitResolution turns
            // false.
            bool waitResolution = true;
            bool playEncounter = false;

			// Camera movement is unlocked while the player decides and locked again afterward.
			GameEngine.Module<ICameraModule>().ToggleCameraMovementLock(false);

            HudScreen hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
            hudScreen.SetEncounterCallback(delegate(bool playIt) {
                playEncounter = playIt;
                waitResolution = false;
            });

            yield return GameEngine.Module<ITutorialModule>().NotifyTutorialEvent(ETutorialEvent.EncounterPhaseStart);

            while (waitResolution)
            {
                yield return null;
            }

			GameEngine.Module<ICameraModule>().ToggleCameraMovementLock(true);

            if (playEncounter)
            {
                yield return FocusCameraOnEncounter();
                yield return encounter.PlayEncounter();
            }

            // Disposed whether or not the encounter was played.
            encounter.Dispose();
        }

        private IEnumerator FocusCameraOnEncounter()
        {
            ICameraModule cameraModule = GameEngine.Module<ICameraModule>();
            // Builds the camera context from the current hero's position.
            CameraPositionContext context = new CameraPositionContext(false, CurrentHero.Position, 7f);
            yield return cameraModule.SetPositionContext(context);
        }

        /// <summary>
        /// Ends activations in a fixed order: the current hero, then each boss, then each monster,
        /// each one waited on in turn.
        /// </summary>
        private IEnumerator NotifyTurnEnding()
        {
            yield return gamePhasesModule.CurrentHero.OnActivationEnd();

            foreach (IEntity boss in bossesVillainPhase)
            {
                yield return boss.OnActivationEnd();
            }

            foreach (IEntity monster in monstersVilainPhase)
            {
                yield return monster.OnActivationEnd();
            }
        }

        private void CreateMonsterListVilainPhase()
        {
            monstersVilainPhase.Clear();
            // Refills the existing list object, so MonstersVilainPhase keeps returning the same
            // list.
            monstersVilainPhase.AddRange(new List<IEntity>(gamePhasesModule.GetMonstersOfVillainPhase(CurrentHero)));
            OnMonstersListReady();
        }

        /// <summary>
        /// Each call advances by one monster. Example with three monsters: three calls move the
        /// index through 0, 1 and 2, and the fourth call reaches 3, which ends the phase. Pending
        /// spells and loot are handled before every step, including the last.
        /// </summary>
        private IEnumerator StartNextMonsterTurn()
        {
            if (forceCancelPhase)
            {
                yield break;
            }
            yield return GameEngine.CoroutineRunner.Invoke(gamePhasesModule.ActivatePendingSpells());

            yield return GameEngine.CoroutineRunner.Invoke(gamePhasesModule.LootKilledMonsters());

            monsterIndex++;
            // Compared with the current count, so monsters appended by AddMonsters still get a
            // turn.
            if (monsterIndex >= monstersVilainPhase.Count)
            {
                yield return NotifyTurnEnding();
                if (gamePhasesModule.GameOver)
                {
                    GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Game_Over));
                }
                else
                {
                    GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Hero_Phase));
                }
            }
            else
            {
                if (gamePhasesModule.GameOver)
                {
                    GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Game_Over));
                    yield break;
                }

                // Entries must be BaseMonster for the cast. The handler is attached before the
                // turn starts so the end event is caught.
                IEntity monster = monstersVilainPhase[monsterIndex];
                ((BaseMonster)monster).MonsterTurnOver += OnMonsterTurnDone;

                if (!monster.IsDead())
                {
				    if(!((BaseEntity)monster).SkipCameraFocusOnTurn) {
					    yield return gamePhasesModule.FocusCameraOnPosition(monster.Position);
				    }
                    yield return GameEngine.Module<ITutorialModule>().NotifyTutorialEvent(ETutorialEvent.MonsterTurn);
                    yield return monster.OnActivationStart();
                    yield return monster.OnPostActivationStart();
                    yield return ((BaseMonster)monster).StartActionPhase(monster.MustSkipTurn());
                }
                else
                {
                    // A dead monster takes no turn; calling the handler directly detaches it and
                    // moves on to the next monster.
                    OnMonsterTurnDone(monster);
                }
            }
        }

        /// <summary>
        /// Each call advances by one boss. With two bosses, the first call starts index 0,
        /// OnBossTurnDone starts index 1, and the next call reaches 2 and sets bossTurnsDone.
        /// Entries must be BaseVillain.
        /// </summary>
        private IEnumerator StartNextBossTurn()
        {
            bossIndex++;
            if (bossIndex < bossesVillainPhase.Count)
            {
                IEntity monster = bossesVillainPhase[bossIndex];

                yield return gamePhasesModule.FocusCameraOnPosition(monster.Position);
                yield return monster.OnActivationStart();
                yield return monster.OnPostActivationStart();
                ((BaseVillain)monster).MonsterTurnOver += OnBossTurnDone;

                // Read once, so the same value drives both the action phase and the loot step.
                bool skipturn = monster.MustSkipTurn();
                yield return ((BaseVillain)monster).StartActionPhase(skipturn);

                // Loot is collected only after a turn the boss actually played.
                if (!skipturn)
                {
                    yield return GameEngine.CoroutineRunner.Invoke(gamePhasesModule.LootKilledMonsters());
                }
            }
            else
            {
                bossTurnsDone = true;
            }
        }

        override public void AddMonsters(List<IEntity> monsters)
        {
            // The incoming monsters are appended after the current ones, so existing indexes
            // stay valid.
            monstersVilainPhase.AddRange(monsters);
            OnMonstersListReady();
        }

        /// <summary>
        /// Detaches itself, then advances only if the event comes from the monster whose turn it
        /// is, so an event from another monster cannot skip ahead.
        /// </summary>
        private void OnMonsterTurnDone(IEntity entity)
        {
            ((BaseMonster)entity).MonsterTurnOver -= OnMonsterTurnDone;
            if (monstersVilainPhase[monsterIndex] == entity)
            {
                GameEngine.CoroutineRunner.Invoke(StartNextMonsterTurn());
            }
        }
        
        /// <summary>
        /// Follows the same rule for bosses.
        /// </summary>
        private void OnBossTurnDone(IEntity entity)
        {
            ((BaseVillain)entity).MonsterTurnOver -= OnBossTurnDone;
            if (bossesVillainPhase[bossIndex] == entity)
            {
                GameEngine.CoroutineRunner.Invoke(StartNextBossTurn());
            }
        }

        private BaseHero CurrentHero { get { return gamePhasesModule.CurrentHero; } }

        /// <summary>
        /// Returns a 1-based position, searching bosses first and then monsters; 0 means not found.
        /// Example: the first boss and the first monster both give 1.
        /// </summary>
        public int GetMonsterIndex(IEntity monster)
        {
            int index = bossesVillainPhase.FindIndex(b => b.Equals(monster));

            if (index == -1)
            {
                index = monstersVilainPhase.FindIndex(b => b.Equals(monster));
            }

            return (index + 1);
        }
    }
}

/*
 * Runs the end-of-quest sequence as a game phase built on coroutines. Entering waits for the
 * monster death animation, stops the quest timer and then branches: a win or any endless run
 * counts as victory, anything else as defeat. Victory starts the stinger-then-loop music in a
 * separate coroutine, reports analytics and shows the victory HUD. After a delay it hides the HUD,
 * whose callback loads the outro or chest screen and then records and saves progression. Defeat
 * reports the failure, plays the defeat stinger and shows the defeat HUD, and ExitPhase stops all
 * three music groups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Core.Interface;
using Core.DataTypes;
using Core.Enum;
using Modules.Progression;
using Modules.Sound;

namespace Modules.GamePhases
{
   public class GameOverPhase : Phase
    {
        IGameSessionModule sessionModule;
        IScreenModule screenModule;
        IProgressionModule progressionModule;
        ISoundModule soundModule;
        SoundObject victorySound;
        /// <summary>
        /// These sound ids are used to play the music and again by ExitPhase to stop each group,
        /// whichever branch ran.
        /// </summary>
        string victoryMusicId = "MUSIC_Stinger_Victory";
        string victoryMusicLoopId = "MUSIC_Loop_Victory";
        string defeatMusicId = "MUSIC_Stinger_Defeat";

        public GameOverPhase(IGamePhasesModule gamePhasesModule)
            : base(gamePhasesModule)
        {
            soundModule = GameEngine.Module<ISoundModule>();
            sessionModule = GameEngine.Module<IGameSessionModule>();
            progressionModule = GameEngine.Module<IProgressionModule>();
            screenModule = GameEngine.Module<IScreenModule>();
        }

        public override IEnumerator EnterPhase()
        {
            // The loop polls once per frame, so the timer stops and the game over flow begins only
            // after the death animation ends.
            while (gamePhasesModule.IsMonsterDeadAnimationInProgress())
            {
                yield return null;
            }

            // Stopping the timer first freezes the Timer value that QuestLength and
            // GetCurrentProgression read later.
            progressionModule.CurrentQuestProgression.StopTimer();

            yield return base.EnterPhase();

            gamePhasesModule.StopMusic();

            // Endless mode takes this branch even when Win is false, so every endless run that
            // ends records progression.
            if (gamePhasesModule.Win || sessionModule.IsEndlessMode) // Victory
            {
                // The music is started on the coroutine runner instead of being yielded, so its
                // waiting never holds up the HUD sequence below.
                GameEngine.CoroutineRunner.Invoke(StartVictoryMusic());

                if (sessionModule.IsCurrentQuestTutorial)
                {
                    AnalyticsManager.FTUETutorialQuestComplete();
                }
                else
                {
                    AnalyticsManager.QuestCompleted(sessionModule.CurrentQuestData.AnalyticId, sessionModule.Difficulty);
                    AnalyticsManager.QuestCompleted(sessionModule.Difficulty);
                    AnalyticsManager.QuestLength(sessionModule.Difficulty, Mathf.RoundToInt(progressionModule.CurrentQuestProgression.Timer));
                }

                gamePhasesModule.Hud.ShowGameOver(true);

                // Delay before hiding hud
                if (gamePhasesModule.OnGameOver(true))
                {
                    // OnGameOver(true) both notifies the module and picks the delay: true waits 1
                    // second and false waits 3.
                    yield return new WaitForSeconds(1f);
                }
                else
                {
                    yield return new WaitForSeconds(3f);
                }

                // ShowNextScreen runs only when HideHud invokes this callback, so saving
                // progression also waits on the hide.
                gamePhasesModule.Hud.HideHud(() =>
                {
                    GameEngine.CoroutineRunner.Invoke(ShowNextScreen());
                });
            }
            else // Game over
            {
                AnalyticsManager.QuestFailed(sessionModule.CurrentQuestData.AnalyticId, sessionModule.Difficulty);
                soundModule.PlaySound(new SoundId(defeatMusicId), new SoundArguments() { fadeDuration = 0.2f, fadeOutDuration = 1.0f });
                gamePhasesModule.Hud.ShowGameOver(false);
                // The returned value is ignored here, and this branch never reaches ShowNextScreen
                // or ValidateProgression.
                gamePhasesModule.OnGameOver(false);
            }
        }

        public IEnumerator ShowNextScreen()
        {
            HudScreen hudScreen = screenModule.GetScreen<HudScreen>(EScreen.Hud);
            CanvasGroup canvasGroup = hudScreen.GetComponent<CanvasGroup>();
            // Setting the alpha to zero makes the HUD invisible without unloading it.
            canvasGroup.alpha = 0;

            // Hide camera behind hud
            if (UnityEngine.Camera.main != null)
            {
                UnityEngine.Camera.main.enabled = false;
            }

            // The outro appears for the finale quest only while IsOutroScreenShown is false for
            // the current difficulty. Every other case opens the chest screen.
            if (sessionModule.CurrentQuestData.QuestId == progressionModule.FinaleQuestId &&
                !progressionModule.QuestProgression.IsOutroScreenShown(sessionModule.Difficulty))
            {
                yield return screenModule.LoadScreen(EScreen.OutroScreen);
                screenModule.ShowScreen(EScreen.OutroScreen);
            }
            else
            {
                yield return screenModule.LoadScreen(EScreen.OpenChestScreen);
                yield return screenModule.ShowScreen(EScreen.OpenChestScreen);
            }

            // Progression is recorded only after the chosen screen has been loaded.
            ValidateProgression();
        }

        public override IEnumerator ExitPhase()
        {
            soundModule.StopSoundGroup(new SoundId(victoryMusicId));
            soundModule.StopSoundGroup(new SoundId(defeatMusicId));
            soundModule.StopSoundGroup(new SoundId(victoryMusicLoopId));
            gamePhasesModule.UnloadNarrative();
            return base.ExitPhase();
        }

        public IEnumerator StartVictoryMusic()
        {
            ISoundModule soundModule = GameEngine.Module<ISoundModule>();

            victorySound = soundModule.PlaySound(new SoundId(victoryMusicId),
                new SoundArguments() { delayBeforeActivation = 0, fadeDuration = 0.2f });

            // Polling each frame until the stinger reports IsInit delays scheduling the loop,
            // which then replaces the stinger in victorySound.
            while (!victorySound.IsInit)
            {
                yield return null;
            }

            victorySound = soundModule.PlaySound(new SoundId(victoryMusicLoopId),
                new SoundArguments() { delayBeforeActivation = 7.66f, fadeDuration = 0.2f, fadeOutDuration = 1.5f });
        }

        #region Progression

        void ValidateProgression()
        {
            // Endless progression is keyed by the number of selected heroes. Quest progression is
            // keyed by quest id and also updates achievements and the consecutive quest count.
            if (sessionModule.IsEndlessMode)
            {
                int nbHero = progressionModule.HeroesProgression.GetSelectedHero().Count;
                progressionModule.EndlessProgression.RegisterNewProgression(nbHero, GetCurrentProgression());
            }
            else
            {
                progressionModule.QuestProgression.RegisterNewProgression(sessionModule.CurrentQuestData.QuestId, GetCurrentProgression());

                // Update achievement
                IAchievementModule achievementModule = GameEngine.Module<IAchievementModule>();
                achievementModule.OnQuestCompleted(sessionModule.CurrentQuestData.QuestId);

                RateGameManager.IncrementConsecutiveQuestCount();
            }

            // This report runs in both modes, after the new progression has been registered.
            AnalyticsManager.QuestCompletedCount(progressionModule.QuestProgression.NbQuestCompleted);
            progressionModule.SaveProgression();
        }

        QuestProgressionInfo GetCurrentProgression()
        {
            ICurrentQuestProgression questProgression = progressionModule.CurrentQuestProgression;

            // The snapshot holds the difficulty, the stopped timer and each counter summed over
            // the selected heroes.
            return new QuestProgressionInfo(sessionModule.Difficulty, 
               questProgression.Timer,
               GetCounterForAllHeroes(CurrentQuestProgression.ECounterType.EMonsterKilled),
               GetCounterForAllHeroes(CurrentQuestProgression.ECounterType.ETileExplored));
        }

        int GetCounterForAllHeroes(CurrentQuestProgression.ECounterType counter)
        {
            List<EntityId> ids = progressionModule.HeroesProgression.GetSelectedHeroId();
            // The counter is summed across the selected heroes, so heroes with 3 and 5 kills give
            // 8. An empty list gives 0.
            return ids.Sum(hero => progressionModule.CurrentQuestProgression.GetCounterValue(counter, hero));
        }

        #endregion
    }
}

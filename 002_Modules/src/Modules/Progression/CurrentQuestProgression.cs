/*
 * Tracks stats for the quest in progress: a timer that a coroutine advances each frame while it
 * runs, and per-entity counters of monster kills and tiles explored. StartTimer and StopTimer
 * start and stop that coroutine through GameEngine. Reset stops it and zeroes the timer and both
 * counters. AddCounter fills the counters, and GetBestHero sums them per hero to pick the top
 * scorer, breaking ties at random.
 */
using Core.DataTypes;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Modules.Progression
{
    public class CurrentQuestProgression : ICurrentQuestProgression
    {
        public enum ECounterType
        {
            EMonsterKilled,
            ETileExplored
        }

        private Dictionary<QuestId, QuestProgressionEntry> questProgressions;
        private Coroutine timerRoutine;
        /// <summary>
        /// One inner map per counter type, both created in the constructor, so indexing by either
        /// enum value never misses. A counter type added to the enum without an entry here would
        /// throw KeyNotFoundException.
        /// </summary>
        private Dictionary<ECounterType, Dictionary<EntityId, int>> counters;

        public CurrentQuestProgression()
        {
            counters = new Dictionary<ECounterType, Dictionary<EntityId, int>>();
            counters.Add(ECounterType.EMonsterKilled, new Dictionary<EntityId, int>());
            counters.Add(ECounterType.ETileExplored, new Dictionary<EntityId, int>());
        }

        #region Accessor
        public float Timer
        {
            get;
            private set;
        }
        #endregion

        public void Reset()
        {
            if (timerRoutine != null)
            {
                GameEngine.CoroutineStopper(timerRoutine);
                timerRoutine = null;
            }
            Timer = 0.0f;
            counters[ECounterType.EMonsterKilled].Clear();
            counters[ECounterType.ETileExplored].Clear();
        }

        public void StartTimer(bool reset)
        {
            if (reset)
            {
                Timer = 0.0f;
            }
            // Without reset the timer resumes from its current value, so stopping and starting
            // again keeps accumulating.
            timerRoutine = GameEngine.CoroutineRunner(TimerRoutine());
        }

        public void StopTimer()
        {
            if (timerRoutine != null)
            {
                GameEngine.CoroutineStopper(timerRoutine);
                timerRoutine = null;
            }
        }

        public void AddCounter(ECounterType counterType, EntityId source, int count)
        {
            var counter = counters[counterType];
            // The first report for a source creates its entry and later ones add to it, e.g. 3
            // kills then 2 kills give 5.
            if (!counter.ContainsKey(source))
            {
                counter.Add(source, count);
            }
            else
            {
                counter[source]+= count;
            }
        }

        public int GetCounterValue(ECounterType counterType, EntityId source)
        {
            var counter = counters[counterType];
            // A source that was never reported reads as 0 instead of throwing.
            return counter.ContainsKey(source) ? counter[source] : 0;
        }

        private IEnumerator TimerRoutine()
        {
            while (true)
            {
                Timer += Time.deltaTime;
                // Yielding null resumes on the next frame, so Timer grows by frame time only while
                // the routine is running.
                yield return null;
            }
        }

        public EntityId GetBestHero(List<EntityId> heroes)
        {
            var entityScoreMap = new Dictionary<EntityId, int>();
            foreach (var heroId in heroes)
            {
                // Add throws if a hero id is listed twice. The score is kills plus tiles explored,
                // e.g. 4 kills and 6 tiles score 10.
                entityScoreMap.Add(heroId, 0);
                entityScoreMap[heroId] += GetCounterValue(ECounterType.EMonsterKilled, heroId);
                entityScoreMap[heroId] += GetCounterValue(ECounterType.ETileExplored, heroId);
            }
            return GetRandomMaxEntry(entityScoreMap);
        }

        private EntityId GetRandomMaxEntry(Dictionary<EntityId, int> values)
        {
            // Max throws on an empty map, so the hero list must not be empty. Every entry equal to
            // the max is a candidate, e.g. scores 10, 10, 7 give two candidates. The int overload
            // of Random.Range excludes its upper bound, so index 0 or 1 is picked uniformly.
            var maxValue = values.Max(c => c.Value);
            var topValues = values.Where(value => value.Value >= maxValue).Select(value => value.Key).ToList();
            return topValues[Random.Range(0, topValues.Count)];
        }
    }
}

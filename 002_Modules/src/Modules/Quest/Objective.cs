/*
 * Quest objective component holding an id and a list of per-difficulty variants. Callers pick one
 * variant by matching difficulty flags.
 */
using System;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using UnityEngine;

namespace Modules.Quest
{
    public class Objective : MonoBehaviour, IObjective
    {
        [SerializeField] 
        protected ObjectiveId id;

        [SerializeField] 
        protected List<ObjectivePerDifficulty> objectivesPerDifficulty;
        /// <summary>
        /// Returns the first variant whose difficulty mask Has the requested difficulty, with
        /// Horrific as the default. Where masks overlap, list order decides, and if nothing matches
        /// an Exception is thrown rather than returning null.
        /// </summary>
        public ObjectivePerDifficulty GetObjectiveByDifficulty(EDifficulty difficulty = EDifficulty.Horrific)
        {
            foreach (var objectivePerDifficulty in objectivesPerDifficulty)
            {
                if (objectivePerDifficulty.Difficulty.Has(difficulty)) return objectivePerDifficulty;
            }
            throw new Exception("No objective for difficulty " + difficulty);


        }

        public ObjectiveId Id { get { return id; } }
    }
}

/*
 * Prerequisite holding a required player level, set in the inspector and exposed read-only.
 */
using System;
using UnityEngine;

namespace Modules.Quest
{
    public class PlayerLevelPrerequisite : Prerequisite
    {
        [SerializeField]
        private int playerLevel;

        public int PlayerLevel
        {
            get { return playerLevel; }
        }

        public override bool ValidateCondition()
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Prerequisite naming another quest by QuestId, set in the inspector and exposed read-only.
 */
using System;
using Core.DataTypes;
using UnityEngine;

namespace Modules.Quest
{
    public class QuestCompletePrerequisite : Prerequisite
    {
        [SerializeField]
        private QuestId questId;

        public QuestId QuestId
        {
            get { return questId; }
        }

        public override bool ValidateCondition()
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Draw-percent rule per difficulty whose affected id is an encounter chosen from the database in
 * the inspector.
 */
using Core.DataTypes;
using UnityEngine;
using Util.Weight;

namespace Modules.Quest
{
    public class EncounterRulePerDifficulty : DrawPercentRulePerDifficulty<EncounterId>
    {
        [SerializeField, IdFromDatabase(typeof(EncounterId))] private EncounterId affectedId;

        public override EncounterId Id { get { return affectedId; } }
    }
}

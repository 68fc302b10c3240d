/*
 * Applies the configured stat modifiers only while the owner is moving. OnMoveStart records the
 * destination, adds each modifier and keeps the returned ids; OnMoveStep removes them once a step
 * lands on that destination. Dispose unhooks both move events.
 */
using Core;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using System.Collections.Generic;
using Modules.Entity;
using Modules.AlbeTiaStats;

namespace Modules.AlbeTiaStatus
{
    public class FlightStatusEffect : BaseStatusEffect
    {
        [SerializeField]
        private List<StatModifierInfo> modifiers;

        private List<StatModifierId> modifierIds = new List<StatModifierId>();
        private IEntity owner;
        private SquareId destination;

        public FlightStatusEffect()
        {
        }

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.owner = owner;
            owner.OnMoveStart += OnMoveStart;
            owner.OnMoveStep += OnMoveStep;
        }

        private void OnMoveStart(SquareId from, SquareId to)
        {
            destination = to;
            foreach (var modifier in modifiers)
            {
                modifierIds.Add(owner.AddModifier(modifier.Stat, modifier.Modifier));
            }
        }
        private void OnMoveStep(SquareId from, SquareId to)
        {
            // Intermediate steps keep the modifiers. For a move from A to C through B, the step to
            // B returns here and the step to C removes them.
            if (to != destination)
            {
                return;
            }
            foreach (var modifier in modifierIds)
            {
                owner.RemoveModifier(modifier);
            }
        }

		public override void Dispose()
        {
            owner.OnMoveStart -= OnMoveStart;
            owner.OnMoveStep -= OnMoveStep;
        }
    }
}

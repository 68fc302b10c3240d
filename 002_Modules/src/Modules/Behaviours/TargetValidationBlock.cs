/*
 * Serializable group of TargetValidation entries edited in the inspector. Condition filters use a
 * list of these blocks: ClosestTargetFilter runs one target query per block, and
 * TargetIsValidFilter accepts a target when any block validates it.
 * GetDefaultTargetValidationBlocks builds three blocks pairing the enemy side with the hero,
 * monster and villain types.
 */
using System;
using System.Collections.Generic;
using Modules.Board;
using UnityEngine;

namespace Modules.Behaviours
{
    [Serializable]
	public class TargetValidationBlock
    {
        [SerializeField] private List<TargetValidation> entityValidation;

        public TargetValidationBlock(List<TargetValidation> validations)
        {
            // Keeps the given list reference without copying it.
            entityValidation = validations;
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by callers change the block.
        /// </summary>
        public List<TargetValidation> EntityValidation => entityValidation;

        /// <summary>
        /// Builds new lists on each call, so field initializers that use it never share the same
        /// instances.
        /// </summary>
        public static List<TargetValidationBlock> GetDefaultTargetValidationBlocks()
        {
            return new List<TargetValidationBlock>
            {
                new TargetValidationBlock(new List<TargetValidation>
                {
                    new TargetValidation(Core.Enum.EEntitySide.Enemy),
                    new TargetValidation(Core.Enum.EEntityType.Hero)
                }),
                new TargetValidationBlock(new List<TargetValidation>
                {
                    new TargetValidation(Core.Enum.EEntitySide.Enemy),
                    new TargetValidation(Core.Enum.EEntityType.Monster)
                }),
                new TargetValidationBlock(new List<TargetValidation>
                {
                    new TargetValidation(Core.Enum.EEntitySide.Enemy),
                    new TargetValidation(Core.Enum.EEntityType.Villain)
                })
            };
        }
    }
}

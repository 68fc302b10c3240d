/*
 * Removes a target only when the tested entity cannot move and the target is not adjacent to the
 * source. The entity field chooses whether the source or each target is tested for movement;
 * adjacency is always between the source and the target.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
	public class TargetCantMoveButAdjacentFilter : BaseBehaviourCondition
	{
		[SerializeField] Modules.Effect.EBaseEffectTarget entity;

		public override bool ValidateCondition(IEntity source, List<IEntity> targets)
		{
			for (int i = targets.Count - 1; i >= 0; i--)
			{
				IEntity toTest = entity == Modules.Effect.EBaseEffectTarget.Source ? source : targets[i];
				if (!toTest.CanMove(true) && !IsAdjacent(source, targets[i]))
				{
					targets.RemoveAt(i);
				}
			}
			return targets.Count > 0;
		}

		private bool IsAdjacent(IEntity source, IEntity target)
		{
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();

            SquareId sourcePos = boardModule.GetSquareIdFromEntity(source);
			SquareId targetPos = boardModule.GetSquareIdFromEntity(target);

			// Chebyshev distance of at most 1, so diagonals and the same square count. (2,2) and
			// (3,3) are adjacent; (2,2) and (4,2) are not.
			return Mathf.Abs(sourcePos.x - targetPos.x) <= 1 && Mathf.Abs(sourcePos.y - targetPos.y) <= 1;
		}

	}
}

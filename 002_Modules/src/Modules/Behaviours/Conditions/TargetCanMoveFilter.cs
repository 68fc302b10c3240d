/*
 * Filters by mobility. With entity set to Source, the targets list is not touched and the result
 * is true only when the source can move and mustBeAbleToMove is set. Otherwise, when
 * mustBeAbleToMove is set, targets that cannot move are removed. When it is not set, every target
 * is kept and the result only reflects whether the list is non-empty.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using Modules.Effect;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
	public class TargetCanMoveFilter : BaseBehaviourCondition
	{
		[SerializeField] EBaseEffectTarget entity;
		[SerializeField] bool mustBeAbleToMove;

		public override bool ValidateCondition(IEntity source, List<IEntity> targets)
		{
			if (entity == EBaseEffectTarget.Source)
			{
				return source.CanMove() && mustBeAbleToMove;
			}
			else
			{
				for (int i = targets.Count - 1; i >= 0; i--)
				{
					if (mustBeAbleToMove && !targets[i].CanMove())
					{
						targets.RemoveAt(i);
					}
				}
			}
			return targets.Count > 0;
		}
    }
}

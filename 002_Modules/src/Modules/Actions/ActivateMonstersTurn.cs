/*
 * Moves chosen monsters of the source's team from the play phase to the villain phase. A monster
 * is chosen when it matches entityValidation on the board and its Id is listed in entityIds. The
 * caller's targets list is replaced with those monsters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Board;
using UnityEngine;

namespace Modules.Actions
{
    public class ActivateMonstersTurn : BaseBehaviour
    {
        [SerializeField] private List<TargetValidation> entityValidation;
		[IdFromDatabase(typeof(EntityId))]
		[SerializeField] private List<EntityId> entityIds;

		private IBoardModule boardModule;
		private IGamePhasesModule gamePhasesModule;
        
		/// <summary>
		/// If the source is null or dead, nothing changes and targets are left as they were.
		/// </summary>
		public override IEnumerator DoBehaviour(IEntity source, List<IEntity> targets, Action onInterrupt)
		{
			if (source != null && !source.IsDead())
			{
				gamePhasesModule = GameEngine.Module<IGamePhasesModule>();

				List<IEntity> monstersToActivate = GetMonstersToActivate(source);

				targets.Clear();
				targets.AddRange(new List<IEntity>(monstersToActivate));

				gamePhasesModule.RemoveMonstersFromPlayPhase(monstersToActivate);
				gamePhasesModule.AddMonstersToVillainPhase(monstersToActivate);
			}

			yield return null;
		}

		public List<IEntity> GetMonstersToActivate(IEntity source)
		{
			List<IEntity> monstersToActivate = new List<IEntity>();

			if (source != null && !source.IsDead())
			{
				boardModule = GameEngine.Module<IBoardModule>();
				var entities = boardModule.GetAllEntity(entityValidation, source.TeamId);

				foreach (var entity in entities)
				{
					// No break after a match, so an id listed twice adds the same entity twice.
					foreach (var entityId in entityIds)
					{
						if (entity.Id.Equals(entityId))
						{
							monstersToActivate.Add(entity);
						}
					}
				}
			}

			return monstersToActivate;
		}
	}
}

/*
 * Objective that counts defeated monsters matching a single type, a list of ids, or any monster
 * when anyMonsterType is set.
 */
using System;
using System.Collections.Generic;
using Core.DataTypes;
using Modules.Character;
using UnityEngine;

namespace Modules.Quest
{
	public class DefeatEnemyObjective : ProgressionObjective
	{
		[SerializeField]
		bool anyMonsterType;
		[SerializeField, IdFromDatabase(typeof(EntityId))]
		EntityId monsterType;
		[SerializeField, IdFromDatabase(typeof(EntityId))]
		List<EntityId> enemyId;

		public EntityId MonsterType => monsterType;

		public DefeatEnemyObjective()
		{
		}
		public override string Description
		{
			get
			{
				String thisDescription = base.Description;
				// The description's first placeholder receives maxProgression.
				return String.Format(thisDescription, this.maxProgression);
			}
		}

		public void UpdateObjective(BaseMonster baseMonster)
		{
			// Any one of the three conditions is enough; each qualifying defeat adds exactly one.
			if (baseMonster.Id.Equals(monsterType) || enemyId.Contains(baseMonster.Id) || anyMonsterType)
			{
				this.CurrentProgression++;
				this.ValidateCompletion();
			}
		}
	}
}

/*
 * Game session settings asset holding a monster probability table, an adrenaline configuration and
 * the quest id stored as the endless quest, each exposed through a read-only property.
 */
using Core.DataTypes;
using Modules.Adrenaline;
using UnityEngine;

namespace Modules.GameSession
{
	public class GameSessionModuleConfig : ScriptableObject
	{
		[SerializeField]
		private EntityProbabilityTable monsterProbability;

		[SerializeField]
		private AdrenalineConfig adrenalineConfig;

		[SerializeField]
		private QuestId endlessQuest;

		public EntityProbabilityTable MonsterProbability
		{
			get { return monsterProbability; }
		}

		public AdrenalineConfig AdrenalineConfig
		{
			get { return adrenalineConfig; }
		}

		public QuestId EndlessQuest
		{
			get { return endlessQuest; }
		}
	}
}

using System.Collections.Generic;
using Core.DataTypes;
using Util.Weight;

namespace Modules.Spawning
{
	/// <summary>
	/// Draws the monsters to spawn from a weight system, with its draw rules, under the adventure's
	/// spawning rules.
	/// </summary>
	public class MonsterSpawner
	{
		/// <summary>
		/// How many draws one monster may take before its place is given up.
		/// </summary>
		private const int MaxDrawsPerMonster = 100;

		private SpawningRuleset ruleset;
		private WeightSystem<EntityId> weightSystem;

		/// <summary>
		/// A null ruleset means no spawning rules.
		/// </summary>
		public MonsterSpawner(SpawningRuleset ruleset, WeightSystem<EntityId> weightSystem)
		{
			this.ruleset = ruleset;
			this.weightSystem = weightSystem;
		}

		/// <summary>
		/// Draws count monsters. A drawn id that is in exclude, or that a spawning rule rejects,
		/// is drawn again; after MaxDrawsPerMonster failed draws that monster is left out, so the
		/// list can be shorter than count. Every draw, kept or not, counts for the weights and the
		/// draw rules.
		/// </summary>
		public List<EntityId> GetMonstersToSpawn(int count, List<EntityId> exclude = null)
		{
			var monsters = new List<EntityId>(count);
			for (int i = 0; i < count; i++)
			{
				for (int draw = 0; draw < MaxDrawsPerMonster; draw++)
				{
					EntityId id = weightSystem.DrawElement();
					if (exclude != null && exclude.Contains(id))
					{
						continue;
					}
					if (ruleset != null && !ruleset.ValidateRules(this, id))
					{
						continue;
					}

					monsters.Add(id);
					break;
				}
			}
			return monsters;
		}

		public void AddRules(List<IDrawRule<EntityId>> rules)
		{
			weightSystem.AddRules(rules);
		}
	}
}

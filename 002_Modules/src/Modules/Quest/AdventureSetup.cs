/*
 * Holds the designer-set parameters of an adventure: environment, starting and required tiles,
 * probability tables for tiles, monsters and encounters, a spawning ruleset and difficulty-tagged
 * rules. Properties expose the fields as set, and GetRuleByDifficulty filters the rules for one
 * difficulty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using Modules.Character;
using Modules.Spawning;
using UnityEngine;

namespace Modules.Quest
{
	public class AdventureSetup : MonoBehaviour
	{
		[SerializeField]
		EEnvironment environment;
		[SerializeField, IdFromDatabase(typeof(TileDesignId))]
		TileDesignId startingTile;
		[SerializeField]
		protected List<RulePerDifficulty> rulesPerDifficulty;
		[SerializeField, IdFromDatabase(typeof(TileDesignId))]
		List<TileDesignId> requiredTiles;
		[SerializeField]
		TileProbabilityTable tileProbabilityTable;
		[SerializeField]
		EntityProbabilityTable monsterProbabilityTable;
		[SerializeField]
		EncounterProbabilityTable encounterProbabilityTable;
		[SerializeField]
		SpawningRuleset spawningRuleset;

		public EEnvironment Environment => environment;
		/// <summary>
		/// Wraps the serialized list in a new read-only view on each access; it is not a copy, so
		/// later changes to the list show through.
		/// </summary>
		public ReadOnlyCollection<TileDesignId> RequiredTiles => new ReadOnlyCollection<TileDesignId>(requiredTiles);
		public SpawningRuleset SpawningRuleset => spawningRuleset;
		public TileDesignId StartingTile => startingTile;
		public EntityProbabilityTable MonsterProbabilityTable => monsterProbabilityTable;
		public EncounterProbabilityTable EncounterProbabilityTable => encounterProbabilityTable;
		public TileProbabilityTable TileProbabilityTable => tileProbabilityTable;

		/// <summary>
		/// Keeps each rule whose Difficulty flags include the given one, in list order; an empty
		/// collection comes back if none match.
		/// </summary>
		public ReadOnlyCollection<RulePerDifficulty> GetRuleByDifficulty(EDifficulty difficulty = EDifficulty.Horrific)
		{
			List<RulePerDifficulty> rulesToReturn = new List<RulePerDifficulty>();
			foreach (RulePerDifficulty rule in rulesPerDifficulty)
			{
				if (rule.Difficulty.Has(difficulty))
					rulesToReturn.Add(rule);
			}
			return new ReadOnlyCollection<RulePerDifficulty>(rulesToReturn);
		}
	}
}

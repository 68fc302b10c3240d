/*
 * Asset listing tile design ids, each paired with an integer draw probability.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DataTypes;
using UnityEngine;
using EntityId = Core.DataTypes.EntityId;

public class TileProbabilityTable : ScriptableObject
{
	[SerializeField]
	private List<TileProbabilty> tilesProbability;

	/// <summary>
	/// Each read wraps the live serialized list in a new ReadOnlyCollection, which does not copy
	/// it. Callers therefore see later changes to the list but cannot add or remove entries.
	/// </summary>
	public ReadOnlyCollection<TileProbabilty> TilesProbability
	{
		get { return new ReadOnlyCollection<TileProbabilty>(tilesProbability); }
	}

	[Serializable]
	public class TileProbabilty
	{
		[SerializeField, IdFromDatabase(typeof (EntityId))]
		private TileDesignId tileId;

		[SerializeField]
		private int drawProbability;

		public TileDesignId Id
		{
			get { return tileId; }
		}

		public int DrawProbability
		{
			get { return drawProbability; }
		}
	}
}

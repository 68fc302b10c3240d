/*
 * A ScriptableObject holding a serialized array of entries that map each AttackSpellId to an
 * AssetPath. Lookups go through a dictionary built from the array on first access and cached after
 * that, so later changes to the array are not seen. GetAttackSpellEntryWithId throws
 * KeyNotFoundException for an unknown id; Contains can be checked first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core.Enum;
using Core.DataTypes;
using Torrotor.Framework.AssetBundle;

namespace Modules.Database
{
	public class AttackSpellDatabase : ScriptableObject
	{
		[System.Serializable]
		public class AttackSpellEntry
		{
            /// <summary>
            /// Text copy of the id, set in the constructor and hidden in the inspector.
            /// </summary>
            [SerializeField, HideInInspector] private string debugId;

            [SerializeField]
			private AttackSpellId	id;

			[SerializeField]
			private AssetPath	assetPath;

			public AttackSpellEntry(AttackSpellId id, AssetPath asset)
			{
				this.id = id;
                this.debugId = id.ToString();
				this.assetPath = asset;
			}

			public AssetPath		Path { get { return assetPath; } }
			public AttackSpellId	Id { get { return id; } }
		}

		[SerializeField]
		private AttackSpellEntry[] database;

		/// <summary>
		/// Unity does not serialize Dictionary fields, so this stays null until the first lookup
		/// builds it.
		/// </summary>
		private Dictionary<AttackSpellId, AttackSpellEntry> quickAcces;

		public AttackSpellEntry[] Database { get { return database; } }

		private Dictionary<AttackSpellId, AttackSpellEntry> QuickAcces { get { return quickAcces ?? (quickAcces = GenerateQuickAcces()); } }

		public AttackSpellEntry GetAttackSpellEntryWithId(AttackSpellId id)
		{
			return QuickAcces[id];
		}

		private Dictionary<AttackSpellId, AttackSpellEntry> GenerateQuickAcces()
		{
			// ToDictionary throws ArgumentException if two entries share an Id.
			return database.ToDictionary(e => e.Id, e => e);
		}

		public bool Contains(AttackSpellId id)
		{
			return QuickAcces.ContainsKey(id);
		}
    }
}

using System.Collections;
using Core.Database;
using Database.Ambush;
using UnityEngine;
using Core.Enum;
using Core.Interface;
using Modules.Trap;

namespace Modules.Entity
{
	public class Ambush : BaseEntity , ISpawnFromBoardInit
	{
		#region Methods

		/// <summary>
		/// Board-init spawn only needs the visual loaded.
		/// </summary>
		public IEnumerator SpawnFromBoardInit()
		{
			yield return AddVisual();
		}

		#endregion
	}
}

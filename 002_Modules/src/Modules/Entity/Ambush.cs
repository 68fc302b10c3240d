/*
 * An entity whose board-spawn initialisation only loads and attaches its visual through the base
 * coroutine.
 */
using System.Collections;
using UnityEngine;
using Core.Enum;
using Core.Interface;

namespace Modules.Entity
{
	public class Ambush : BaseEntity , ISpawnFromBoardInit
	{
		#region Methods

		public IEnumerator SpawnFromBoardInit()
		{
			yield return AddVisual();
		}

		#endregion
	}
}

/*
 * Serializable pair of width and height ranges that can be compared by value.
 */
using Modules.Board;
using UnityEngine;

namespace Modules.Actions
{
	[System.Serializable]
	public class AreaOfEffect
	{
		[SerializeField]
		private PathfindingRange width;

		[SerializeField]
		private PathfindingRange height;

		public PathfindingRange Width
		{
			get { return width; }
			set { width = value; }
		}

		public PathfindingRange Height
		{
			get { return height; }
			set { height = value; }
		}

		/// <summary>
		/// Compares unit and amount of both dimensions; this is a separate overload, not an
		/// override of object.Equals, and a null argument throws.
		/// </summary>
		public bool Equals(AreaOfEffect aoe)
		{
			if (aoe.Width.unit == Width.unit && aoe.Width.amount == Width.amount
				&& aoe.Height.unit == Height.unit && aoe.Height.amount == Height.amount)
			{
				return true;
			}

			return false;
		}
	}
}

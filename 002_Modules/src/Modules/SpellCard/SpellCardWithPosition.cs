using Core.DataTypes;
using Core.Interface;
using Modules.Character;
using UnityEngine;

namespace Modules.SpellCard
{
	/// <summary>
	/// A spell card waiting to be cast, with the place it is cast from and the character it comes
	/// from. Compared by reference.
	/// </summary>
	public class SpellCardWithPosition
	{
		public SpellCardId id;
		public Vector3 position;
		public IEntity source;

		public SpellCardWithPosition(SpellCardId id, Vector3 position, BaseCharacter source)
		{
			this.id = id;
			this.position = position;
			this.source = source;
		}
	}
}

using Core.Enum;
using UnityEngine;

namespace Modules.AlbeTiaInput
{
	/// <summary>
	/// A key or mouse button. There is one keyboard and mouse, so every device id reads it. Two
	/// entries of the same key are equal, so a link can be asked whether it holds a key.
	/// </summary>
	public class KeyboardMouseInputLinkEntry : BaseInputLinkEntry
	{
		private readonly KeyCode key;

		public KeyboardMouseInputLinkEntry(KeyCode key)
		{
			this.key = key;
		}

		public override InputInfo IsInputUsed(int deviceId)
		{
			if (Input.GetKeyDown(key))
			{
				return new InputInfo(EInputType.KeyDown, key);
			}

			if (Input.GetKey(key))
			{
				return new InputInfo(EInputType.KeyHold, key);
			}

			if (Input.GetKeyUp(key))
			{
				return new InputInfo(EInputType.KeyUp, key);
			}

			return null;
		}

		public override bool Equals(object obj)
		{
			var other = obj as KeyboardMouseInputLinkEntry;
			return other != null && other.key == key;
		}

		public override int GetHashCode()
		{
			return key.GetHashCode();
		}
	}
}

/*
 * Asset listing input translations, each pairing a string id with one KeyCode for a QWERTY layout
 * and one for an AZERTY layout. Translations hands out the serialized list itself rather than a
 * copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputTranslationsConfig : ScriptableObject
{
	[SerializeField]
	private List<InputTranslation> translations;

	public List<InputTranslation> Translations
	{
		get { return translations; }
	}

	[Serializable]
	public class InputTranslation
	{
		[SerializeField]
		private string id;

		[SerializeField]
		private KeyCode qwertyKey;

		[SerializeField]
		private KeyCode azertyKey;

		public KeyCode AzertyKey
		{
			get { return azertyKey; }
		}

		public KeyCode QwertyKey
		{
			get { return qwertyKey; }
		}

		public string Id
		{
			get { return id; }
		}
	}
}

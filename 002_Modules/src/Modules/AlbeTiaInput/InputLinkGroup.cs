/*
 * Serialized group of default input bindings. It has an id, a localization id, a flag for whether
 * modifications are allowed, its list of binding entries, and the id of the input link set it
 * belongs to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules.AlbeTiaInput
{
	[Serializable]
	public class InputLinkGroup
	{
		[SerializeField]
		private string id;

		[SerializeField, LocId]
		private string controlLocId;

		[SerializeField]
		private bool allowModifications;

		[SerializeField]
		private List<DefaultInputLinkEntry> linkedInput;

		/// <summary>
		/// A group whose set id is left unedited in the inspector belongs to the set named Default.
		/// </summary>
		[SerializeField]
		private string inputLinkSetId = "Default";

		public List<DefaultInputLinkEntry> LinkedInput
		{
			get { return linkedInput; }
		}

		public string ControlLocId
		{
			get { return controlLocId; }
		}

		public string Id
		{
			get { return id; }
		}

		public string InputLinkSetId
		{
			get { return inputLinkSetId; }
		}

		public bool AllowModifications
		{
			get { return allowModifications; }
		}
	}
}

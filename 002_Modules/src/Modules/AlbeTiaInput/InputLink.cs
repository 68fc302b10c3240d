using System.Collections.Generic;

namespace Modules.AlbeTiaInput
{
	/// <summary>
	/// The bindings of one input action; the first one in use answers.
	/// </summary>
	public class InputLink : IInputLink
	{
		private readonly List<BaseInputLinkEntry> links = new List<BaseInputLinkEntry>();

		public void AddLink(BaseInputLinkEntry link)
		{
			links.Add(link);
		}

		public void RemoveLink(BaseInputLinkEntry link)
		{
			links.Remove(link);
		}

		public bool Contains(BaseInputLinkEntry link)
		{
			return links.Contains(link);
		}

		public InputInfo IsInputUsed(int deviceId)
		{
			foreach (var link in links)
			{
				var info = link.IsInputUsed(deviceId);
				if (info != null)
				{
					return info;
				}
			}

			return null;
		}
	}
}

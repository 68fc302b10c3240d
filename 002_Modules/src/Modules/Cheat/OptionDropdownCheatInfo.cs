/*
 * Cheat entry with a delegate that supplies the selectable ids and a delegate that is run with the
 * chosen id.
 */
using System.Collections.Generic;

namespace Modules.Cheat
{
	public class OptionDropdownCheatInfo : CheatInfo
	{
		public delegate void Method(string id);

		public delegate List<string> GetIdList();

		private Method method;

		private GetIdList getIdListFunc;

		public OptionDropdownCheatInfo(string cheatName, string category, GetIdList getIdListFunction, Method method) : base(cheatName, category)
		{
			this.method = method;
			getIdListFunc = getIdListFunction;
		}

		public void Execute(string id)
		{
			method(id);
		}

		/// <summary>
		/// Calls the supplier on every read, so the list reflects current state; without a supplier
		/// it returns a new empty list.
		/// </summary>
		public List<string> IdList
		{
			get
			{
				if (getIdListFunc != null)
				{
					return getIdListFunc();
				}
				return new List<string>();
			}
		}
	}
}

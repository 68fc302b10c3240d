/*
 * Cheat entry with a delegate that supplies selectable ids and a delegate that is run with the
 * chosen id and a quantity.
 */
using System.Collections.Generic;

namespace Modules.Cheat
{
	public class OptionDropdownQuantityCheatInfo : CheatInfo
	{
		public delegate void Method(string id, int quantity);

		public delegate List<string> GetIdList();

		private Method method;

		private GetIdList getIdListFunc;

		public OptionDropdownQuantityCheatInfo(string cheatName, string category, GetIdList getIdListFunction, Method method) : base(cheatName, category)
		{
			this.method = method;
			getIdListFunc = getIdListFunction;
		}

		public void Execute(string id, int quantity)
		{
			method(id, quantity);
		}

		/// <summary>
		/// Calls the supplier on every read; without a supplier it returns a new empty list.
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

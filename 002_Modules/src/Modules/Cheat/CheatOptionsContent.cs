/*
 * Panel row for a dropdown cheat: fills the options from the cheat's id list once at Init and runs
 * the cheat with the selected text.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace Modules.Cheat
{
	public class CheatOptionsContent : CheatBaseContent
	{
        public Dropdown dropdown;

		public override void Init(CheatInfo cheatInfo)
		{
            base.Init(cheatInfo);

			List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
			// The cast throws if the cheat is not an OptionDropdownCheatInfo.
			List<string> idList = ((OptionDropdownCheatInfo) cheatInfo).IdList;

            foreach (string id in idList)
			{
				options.Add(new Dropdown.OptionData(id));
			}

			dropdown.options = options;
			dropdown.RefreshShownValue();

			this.cheatInfo = cheatInfo;
		}

		public override void ActivateCheat()
		{
			if (cheatInfo is OptionDropdownCheatInfo info)
			{
				// Uses the shown option's text; with no options, indexing throws.
				string id = dropdown.options[dropdown.value].text;
				info.Execute(id);
			}
		}
	}
}

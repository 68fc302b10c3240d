/*
 * Panel row for a dropdown cheat with a quantity. It fills the options once at Init, sets the
 * quantity field to 1, and runs the cheat with the selected text and the parsed quantity.
 */
using System.Collections.Generic;
using Torrotor.Framework.Diagnostics;
using Core.Interface;
using UnityEngine.UI;

namespace Modules.Cheat
{
	public class CheatOptionsQuantityContent : CheatBaseContent
	{
        public Dropdown dropdown;
		public InputField inputField;

		public override void Init(CheatInfo cheatInfo)
		{
            base.Init(cheatInfo);

			List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
			List<string> idList = ((OptionDropdownQuantityCheatInfo) cheatInfo).IdList;

            foreach (string id in idList)
			{
				options.Add(new Dropdown.OptionData(id));
			}

			dropdown.options = options;
			dropdown.RefreshShownValue();

			this.cheatInfo = cheatInfo;

			inputField.text = "1";
		}

		public override void ActivateCheat()
		{
			if (cheatInfo is OptionDropdownQuantityCheatInfo info)
			{
				string id = dropdown.options[dropdown.value].text;
				int quantity = 0;

				// Text that is not an integer runs nothing; zero and negative values pass through
				// unchecked.
				if (int.TryParse(inputField.text, out quantity))
				{
					info.Execute(id, quantity);
				}
			}
		}
	}
}

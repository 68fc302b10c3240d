/*
 * Gets the cheat module on Start and rebuilds rows for the current category. Each rebuild clears
 * the old rows, creates one prefab per cheat chosen by its type, parents it under cheatContent and
 * initialises it. SwitchCategory forwards to the module and then rebuilds.
 */
using System.Collections.Generic;
using Torrotor.Framework.Diagnostics;
using TMPro;
using UnityEngine;

namespace Modules.Cheat
{
	public class CheatViewPanel : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI category;

		[SerializeField] private GameObject cheatContentCallMethodPrefab, cheatContentCallMethodWithParamPrefab,
			cheatContentMethodModifierPrefab, dropdownSelectionCheat, cheatContent;

		private ICheatModule cheatModule;

		public void Start()
		{
		    cheatModule = GameEngine.Module<ICheatModule>();
			UpdateCheatList();
        }

		public void SwitchCategory(int direction)
		{
			cheatModule.SwitchCategory(direction);
			UpdateCheatList();
		}

		private void UpdateCheatList()
		{
		    ClearPreviousCheatsUi();

		    CheatCategory cheatCategory = cheatModule.GetCheatList();
		    category.text = cheatCategory.Id;

        	List<CheatInfo> cheats = cheatCategory.cheats;
        	for (int i = 0; i < cheats.Count; ++i)
        	{
				CheatBaseContent cheatBaseContent;
        		// Types with no matching branch fall back to the plain call-method prefab. Each
        		// prefab needs a CheatBaseContent component, or Init is called on null.
        		if (cheats[i] is CallMethodCheatInfo)
				{
					cheatBaseContent = Instantiate(cheatContentCallMethodPrefab).GetComponent<CheatBaseContent>();
				}
        		else if (cheats[i] is CallMethodParamCheatInfo)
        		{
					cheatBaseContent = Instantiate(cheatContentCallMethodWithParamPrefab).GetComponent<CheatBaseContent>();
                }
				else if (cheats[i] is OptionDropdownQuantityCheatInfo)
				{
					cheatBaseContent = Instantiate(cheatContentMethodModifierPrefab).GetComponent<CheatBaseContent>();
                }
				else if (cheats[i] is OptionDropdownCheatInfo)
				{
					cheatBaseContent = Instantiate(dropdownSelectionCheat).GetComponent<CheatBaseContent>();
                }
				else
				{
					cheatBaseContent = Instantiate(cheatContentCallMethodPrefab).GetComponent<CheatBaseContent>();
				}

				// Passing false keeps the prefab's local layout values rather than its world
				// position.
				cheatBaseContent.transform.SetParent(cheatContent.transform, false);
				cheatBaseContent.Init(cheats[i]);
			}
		}

		/// <summary>
		/// Destroy is deferred to the end of the frame, so old rows are still children while the
		/// new ones are added.
		/// </summary>
		private void ClearPreviousCheatsUi()
		{
			int childCount = cheatContent.transform.childCount;
			for (int i = childCount - 1; i >= 0; i--)
			{
				Destroy(cheatContent.transform.GetChild(i).gameObject);
			}
		}
	}
}

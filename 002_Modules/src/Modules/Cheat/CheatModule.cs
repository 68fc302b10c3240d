/*
 * Loads its config asset and installs the key listener. It then keeps cheats grouped by category
 * string for the panel to page through with SwitchCategory and GetCheatList. Categories are
 * created on first add and removed when emptied. Initialize_Internal must finish before
 * ToggleCheatPanel, which reads Config.
 */
using System.Collections;
using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Cheat
{
	internal class CheatModule : BaseModule, ICheatModule
	{
		private CheatModuleConfig Config { get; set; }

		private IAssetRequest<CheatModuleConfig> moduleConfigRequest;
		private GameObject cheatModuleGo;
		private GameObject cheatPanelInstance;

		private List<CheatCategory> cheatCategories = new List<CheatCategory>();
		/// <summary>
		/// Index into cheatCategories; it can fall out of range after removals, which GetCheatList
		/// corrects.
		/// </summary>
		private int currentCategory = 0;

		public CheatModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
		{
		}

		protected override IEnumerator Initialize_Internal()
		{
			// Get module config
			moduleConfigRequest = AssetBundleModule.GetAsset<CheatModuleConfig>(moduleConfigPath);
			yield return moduleConfigRequest;

			Config = moduleConfigRequest.Asset;

			GameEngine.AddComponent<CheatPannelToggleListener>().Init(Config);

			// Added first, so the General category sits at index 0.
			CallMethodCheatInfo toggleCheat = new CallMethodCheatInfo("Close Cheat Panel", "General", ToggleCheatPanel);
			AddCheat(toggleCheat);

			AddGeneralCheats();
		}

		private void AddGeneralCheats()
		{
			CallMethodCheatInfo speedModeCheat = new CallMethodCheatInfo("SpeedMode", "General", SpeedMode);
			AddCheat(speedModeCheat);

			CallMethodCheatInfo resetRatingCheat = new CallMethodCheatInfo("Reset Rate game popup apparition", "General", ResetGameRatingPopup);
			AddCheat(resetRatingCheat);
		}

		/// <summary>
		/// Any scale above 1 goes back to 1; anything else, including 0, becomes 5.
		/// </summary>
		private void SpeedMode()
		{
			if (Time.timeScale > 1f)
			{
				Time.timeScale = 1f;
			}
			else
			{
				Time.timeScale = 5f;
			}
		}

		private void ResetGameRatingPopup()
		{
			GameEngine.Module<ISaveModule>().GameSave.RateGameDone = false;
		}

		/// <summary>
		/// Categories keep the order of their first use; adding the same cheat twice lists it
		/// twice.
		/// </summary>
		public void AddCheat(CheatInfo cheat)
		{
			if (!cheatCategories.Exists(x => x.Id == cheat.category))
			{
				cheatCategories.Add(new CheatCategory(cheat.category));
			}

			cheatCategories.Find(c => c.Id == cheat.category).cheats.Add(cheat);
		}

		/// <summary>
		/// Does nothing for an unknown category.
		/// </summary>
		public void RemoveCheat(CheatInfo cheat)
		{
			if (cheatCategories.Exists(x => x.Id == cheat.category))
			{
				CheatCategory category = cheatCategories.Find(c => c.Id == cheat.category);
				category.cheats.Remove(cheat);
				if (category.cheats.Count <= 0)
				{
					cheatCategories.Remove(category);
				}
			}
		}

		public void ToggleCheatPanel()
		{
			if (cheatPanelInstance != null)
			{
				Object.Destroy(cheatPanelInstance);
				cheatPanelInstance = null;
			}
			else
			{
				cheatPanelInstance = Object.Instantiate(Config.CheatPanelPrefab);
			}
		}

		/// <summary>
		/// Wraps one position: with 3 categories, 2 + 1 gives 0 and 0 - 1 gives 2. Larger jumps
		/// past either end also land on the far end, not a modular index.
		/// </summary>
		public void SwitchCategory(int direction)
		{
			currentCategory += direction;
			if (currentCategory < 0)
			{
				currentCategory = cheatCategories.Count - 1;
			}
			if (currentCategory >= cheatCategories.Count)
			{
				currentCategory = 0;
			}
		}

		/// <summary>
		/// With no categories left, indexing throws.
		/// </summary>
		public CheatCategory GetCheatList()
		{
			if (currentCategory >= cheatCategories.Count)
			{
				currentCategory = 0;
			}
			return cheatCategories[currentCategory];
		}
	}
}

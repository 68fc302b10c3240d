using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.AlbeTiaInput
{
	/// <summary>
	/// Reads input actions through the bindings of its config, one link per action. Keyboard keys
	/// follow the player's layout: InputTranslationsConfig gives each action's QWERTY and AZERTY
	/// key, and the config's keys are the QWERTY ones. While input is locked, only the config's
	/// immune actions (and the specific lock's action) are read.
	/// </summary>
	public class InputModule : BaseModule, IInputModule
	{
		private readonly AssetPath translationsConfigPath;

		private InputModuleConfig config;

		private InputTranslationsConfig translationsConfig;

		private IAssetRequest<InputModuleConfig> configRequest;

		private IAssetRequest<InputTranslationsConfig> translationsRequest;

		private Dictionary<InputActionId, IInputLink> links = new Dictionary<InputActionId, IInputLink>();

		/// <summary>
		/// The key that ChangeShortcut replaces, per action.
		/// </summary>
		private Dictionary<InputActionId, KeyCode> shortcuts = new Dictionary<InputActionId, KeyCode>();

		private bool isQwerty = true;

		private bool inputLocked;

		private InputActionId specificInputLock;

		public InputModule(AssetPath inputConfig, AssetPath translationsConfig) : base(inputConfig)
		{
			translationsConfigPath = translationsConfig;
		}

		protected override IEnumerator Initialize_Internal()
		{
			configRequest = AssetBundleModule.GetAsset<InputModuleConfig>(moduleConfigPath);
			AddManagedRequest(configRequest);
			translationsRequest = AssetBundleModule.GetAsset<InputTranslationsConfig>(translationsConfigPath);
			AddManagedRequest(translationsRequest);

			yield return configRequest;
			yield return translationsRequest;

			config = configRequest.Asset;
			translationsConfig = translationsRequest.Asset;

			foreach (var group in config.Groups)
			{
				var id = new InputActionId(group.Id);
				IInputLink link;
				if (!links.TryGetValue(id, out link))
				{
					link = new InputLink();
					links.Add(id, link);
				}

				foreach (var entry in group.LinkedInput)
				{
					link.AddLink(CreateLinkEntry(entry));

					if (entry.EntryType == DefaultInputLinkEntry.EinputLinkType.keyboardMouse && !shortcuts.ContainsKey(id))
					{
						shortcuts.Add(id, entry.Code);
					}
				}
			}
		}

		private BaseInputLinkEntry CreateLinkEntry(DefaultInputLinkEntry entry)
		{
			switch (entry.EntryType)
			{
				case DefaultInputLinkEntry.EinputLinkType.ScrollWheel:
					return new ScrollWheelInputLinkEntry(config.ScrollWheelAxisName, entry.ScrollWheel);
				case DefaultInputLinkEntry.EinputLinkType.InControl:
					return new InControlInputLinkEntry(entry.ControlType);
				case DefaultInputLinkEntry.EinputLinkType.InControlAxis:
					return new InControlAxisInputLinkEntry(entry.AxisType);
				default:
					return new KeyboardMouseInputLinkEntry(entry.Code);
			}
		}

		/// <summary>
		/// True while the action is pressed, held or moved; not on the frame it is released.
		/// </summary>
		public bool IsInputUsed(InputActionId id, int playerId = 0)
		{
			var info = GetInputInfo(id, playerId);
			return info != null && info.Type != EInputType.KeyUp;
		}

		/// <summary>
		/// Null when the action is locked, unknown, or not in use this frame.
		/// </summary>
		public InputInfo GetInputInfo(InputActionId id, int playerId = 0)
		{
			IInputLink link;
			if (IsLocked(id) || !links.TryGetValue(id, out link))
			{
				return null;
			}

			return link.IsInputUsed(playerId);
		}

		private bool IsLocked(InputActionId id)
		{
			if (config != null && config.InputLockImmunity.Contains(id))
			{
				return false;
			}

			return inputLocked || (specificInputLock != null && specificInputLock != id);
		}

		/// <summary>
		/// Waits for the next key pressed. onKeyDown gets false and the id of the action that
		/// already has this key when it is taken, else true and linkedAction's id.
		/// </summary>
		public IEnumerator WaitForNewKey(InputActionId linkedAction, Action<bool, KeyCode, string> onKeyDown)
		{
			while (true)
			{
				yield return null;

				foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
				{
					if (!Input.GetKeyDown(key))
					{
						continue;
					}

					var entry = new KeyboardMouseInputLinkEntry(key);
					var owner = links.FirstOrDefault(e => e.Key != linkedAction && e.Value.Contains(entry)).Key;

					if (owner != null)
					{
						onKeyDown(false, key, owner.ToString());
					}
					else
					{
						onKeyDown(true, key, linkedAction.ToString());
					}

					yield break;
				}
			}
		}

		/// <summary>
		/// Replaces the action's keyboard key; the action's other bindings stay.
		/// </summary>
		public void ChangeShortcut(InputActionId linkedAction, KeyCode key)
		{
			KeyCode oldKey;
			if (shortcuts.TryGetValue(linkedAction, out oldKey))
			{
				links[linkedAction].RemoveLink(new KeyboardMouseInputLinkEntry(oldKey));
			}

			links[linkedAction].AddLink(new KeyboardMouseInputLinkEntry(key));
			shortcuts[linkedAction] = key;
		}

		/// <summary>
		/// Each translated action that holds the other layout's key gets this layout's key
		/// instead; switching to the layout in use changes nothing.
		/// </summary>
		public void SwitchKeyboardQwertyAzerty(bool isQwerty)
		{
			if (this.isQwerty == isQwerty)
			{
				return;
			}

			this.isQwerty = isQwerty;

			foreach (var translation in translationsConfig.Translations)
			{
				var id = new InputActionId(translation.Id);
				IInputLink link;
				if (!links.TryGetValue(id, out link))
				{
					continue;
				}

				var oldKey = isQwerty ? translation.AzertyKey : translation.QwertyKey;
				var newKey = isQwerty ? translation.QwertyKey : translation.AzertyKey;
				var oldEntry = new KeyboardMouseInputLinkEntry(oldKey);

				if (link.Contains(oldEntry))
				{
					link.RemoveLink(oldEntry);
					link.AddLink(new KeyboardMouseInputLinkEntry(newKey));

					KeyCode shortcut;
					if (shortcuts.TryGetValue(id, out shortcut) && shortcut == oldKey)
					{
						shortcuts[id] = newKey;
					}
				}
			}
		}

		public void ToggleInputLock(bool isLocked)
		{
			inputLocked = isLocked;
		}

		/// <summary>
		/// Only this action (and the immune ones) is read until ClearAllInputLocks.
		/// </summary>
		public void SetSpecificInputLock(InputActionId id)
		{
			specificInputLock = id;
		}

		public void ClearAllInputLocks()
		{
			inputLocked = false;
			specificInputLock = null;
		}
	}
}

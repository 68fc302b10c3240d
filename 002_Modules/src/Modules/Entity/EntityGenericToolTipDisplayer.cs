/*
 * A serializable helper embedded in an entity. When enabled, it shows a generic tooltip on pointer
 * enter, anchored to the transform passed to Init, and removes it on pointer exit or disposal. The
 * toolTipDisplayed flag ensures exit removes a tooltip only when this helper showed one.
 */
using System;
using UnityEngine;
using Core.Enum;
using Core.DataTypes;
using Core.Interface;
using Modules.Board;
using Modules.Screen;
using static Modules.Screen.ToolTipSystem;

namespace Modules.Entity
{
	[System.Serializable]
	public class EntityGenericToolTipDisplayer
	{
		#region Hidden
		bool toolTipDisplayed;
		Transform cachedTransform;
		#endregion

		[SerializeField]
		private bool displayGenericToolTip;

		[SerializeField, LocId()]
		private string title;
		[SerializeField, LocId()]
		private string description;

		[SerializeField, IdFromDatabase(typeof(IconId))]
		private IconId iconId;
		
		public void Init(Transform t)
		{
			cachedTransform = t;
		}

		public void OnPointerEnter()
		{
			if (displayGenericToolTip == true)
			{
				// Setting this flag is what lets OnPointerExit remove the tooltip later.
				toolTipDisplayed = true;
				var infos = new GenericToolTipInfo(title, description, iconId, this.cachedTransform, EDirection.Top, Vector2.zero);
				GameEngine.Module<IScreenModule>().ToolTipSystem.DisplayToolTip(EToolTipType.GenericToolTip, infos);
			}
		}

		public void OnPointerExit()
		{
			if (toolTipDisplayed == true)
			{
				toolTipDisplayed = false;
				GameEngine.Module<IScreenModule>().ToolTipSystem.RemoveToolTip();
			}
		}

		/// <summary>
		/// Reuses the exit path so a tooltip still open when the entity is disposed gets removed.
		/// </summary>
		public void Dispose()
		{
			OnPointerExit();
		}
	}
}

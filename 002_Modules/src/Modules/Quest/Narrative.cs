/*
 * Base component for story text: it stores a localization id, a teller, a trigger kind and whether
 * the text blocks the full screen, and hands itself to the game phases module for display.
 * Subclasses decide when to call ShowNarrative.
 */
using Core.Enum;
using TMPro;
using UnityEngine;

namespace Modules.Quest
{
	public class Narrative : MonoBehaviour, INarrative
	{
		[SerializeField, LocId]
		protected string narrativeTextLocId;
		[SerializeField]
		protected ENarrativeTeller narrativeTeller;
		[SerializeField]
		protected ETrigger narrativeTrigger;
		[SerializeField]
		protected bool isFullscreenBlocker = true;

		public Narrative(string narrativeTextLocId, ENarrativeTeller narrativeTeller, bool isFullscreenBlocker)
		{
			this.narrativeTextLocId = narrativeTextLocId;
			this.narrativeTeller = narrativeTeller;
			this.isFullscreenBlocker = isFullscreenBlocker;
		}

		public string NarrativeTextLocId => narrativeTextLocId;

		public ETrigger NarrativeTrigger => narrativeTrigger;

		/// <summary>
		/// The delay is passed to the game phases module unchanged.
		/// </summary>
		public virtual void ShowNarrative(float delay = 0.0f)
		{
			IGamePhasesModule module = GameEngine.Module<IGamePhasesModule>();
			module.ShowNarrative(this, delay);
		}

		public bool IsFullscreenBlocker => isFullscreenBlocker;

		public ENarrativeTeller NarrativeTeller => narrativeTeller;
	}
}

/*
 * Runs one hero's turn. On entry it sets up the HUD, camera and board effects, gives the hero a
 * Move token and a MoveOrAction token, and picks a mode (move, power or none) from the tokens
 * left. Square clicks go through the current mode to one of three paths: a step-by-step move along
 * a path, a spell cast on targets inside an area, or an interaction with an object. Each path
 * spends tokens through RemoveOneActionTokenOfType and blocks ending the turn while its coroutine
 * runs. Each then calls SetAvailableActionMode again, which can end the turn by itself once
 * nothing is left to do. The token list, the current mode, the selected square and the highlight
 * objects are the shared state that ClearPhase and the mode switches tear down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Actions;
using Modules.AttackSpell;
using Modules.Board;
using Modules.Character;
using Modules.Inventory;
using Modules.Quest;
using Modules.Tutorial;
using Modules.Vfx;
using UnityEngine;

namespace Modules.GamePhases
{
	public class HeroPhase : Phase
	{
		/// <summary>
		/// Each event starts with an empty handler, so invoking it with no subscribers does not
		/// throw a null reference.
		/// </summary>
		public event Action<List<ActionToken>> OnActionTokensInitEvent = (List<ActionToken> a) => { };
		public event Action<List<ActionToken>> OnActionTokensUpdateEvent = (List<ActionToken> a) => { };
		public event Action<ReadOnlyCollection<ActionToken>> OnUnusedActionTokensEvent = (ReadOnlyCollection<ActionToken> a) => { };
		public event Action<ActionToken> OnActionTokenAddedEvent = (ActionToken a) => { };
		public event Action<ActionToken, ActionTokenType> OnActionTokenUsedEvent = (ActionToken a, ActionTokenType b) => { };

		/// <summary>
		/// Decides what SquareClick and InvalidSquareClick do, and whether hovering refreshes
		/// line-of-sight icons; it is written only by SetActionMode.
		/// </summary>
		private ActionMode					currentActionMode;

		private List<ActionToken>			availableActions = new List<ActionToken>();
		/// <summary>
		/// Targets of the selected spell from GetCurrentSpellTargets(), used to decide whether a
		/// click hits anything.
		/// </summary>
		private List<IEntity>				availableTargets = new List<IEntity>();
		/// <summary>
		/// The same query called with false; once a click hits something, the final target list is
		/// built from this one.
		/// </summary>
		private List<IEntity>				availableTargetsWithoutLos = new List<IEntity>();

		/// <summary>
		/// Container holding the move range highlights, so destroying it removes every ring at
		/// once.
		/// </summary>
		private GameObject					moveGizmo;

		private List<GameObject>			attackGizmos = new List<GameObject>();

		/// <summary>
		/// Grid highlights for power targets; these are handed back to
		/// GridManager.RemoveHighlightedZone rather than destroyed.
		/// </summary>
		private List<GridZoneHighlight>		attackableTargets = new List<GridZoneHighlight>();

		private VfxObject					currentHeroHighlightVFX;

		private List<GameObject>			lastPathVisual = new List<GameObject>();

		private IBoardModule				boardModule;

		/// <summary>
		/// Square last reported under the pointer. It drives pointer enter/exit calls and
		/// line-of-sight icons, and SetActionMode replays it.
		/// </summary>
		private SquareId					selectedSquare = SquareId.Invalid;

		/// <summary>
		/// Handles are kept so CancelCurrentHeroSpell and ExitPhase can stop these coroutines part
		/// way through.
		/// </summary>
		private Coroutine					useCurrentSpellRoutine;
		private Coroutine					activatePendingSpellsRoutine;
		private Coroutine					interactCoroutine;
		/// <summary>
		/// Set by PausePhase and cleared by ContinuePhase; Interact checks it so it does not
		/// restore turn controls while paused.
		/// </summary>
		private bool						isPhasePaused = false;

		/// <summary>
		/// Index i-1 holds the squares reachable with i move tokens but not with fewer, as filled
		/// by ShowCurrentHeroValidMoveSquares.
		/// </summary>
		private List<List<SquareId>>		moveSquaresCache = new List<List<SquareId>>(2);

		public HeroPhase(IGamePhasesModule gamePhasesModule) : base(gamePhasesModule)
		{
			boardModule = GameEngine.Module<IBoardModule>();
		}

		/// <summary>
		/// Awaits the base entry and the HUD phase change, then unlocks the camera and enables
		/// board effects before the hero's turn starts.
		/// </summary>
		public override IEnumerator EnterPhase()
		{
			yield return base.EnterPhase();
			gamePhasesModule.ResetMonsterKilledInTurn();

			var ambienceModule = GameEngine.Module<Ambience.IAmbienceModule>();
			ambienceModule.ApplyAmbience("HeroPhase");

			HudScreen hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
			yield return GameEngine.CoroutineRunner.Invoke(hudScreen.SetPhase(EPhase.Hero_Phase));

			hudScreen.RegisterHeroPhaseToActionsDisplay(this);

			GameEngine.Module<ICameraModule>().ToggleCameraMovementLock(false);
			
			boardModule.ToggleVfxs(true);

			// Not yielded, so EnterPhase returns while the hero's activation is still running.
			GameEngine.CoroutineRunner.Invoke(StartPhase());
		}

		private IEnumerator StartPhase()
		{
			yield return StartNextHeroPhase();
		}

		/// <summary>
		/// Ignored while CanEndTurn is false, which is the state during moves, spells and
		/// interactions. Unused tokens are reported only for a living hero, and then the game goes
		/// to Game_Over or Exploration_Phase.
		/// </summary>
		public override void OnEndTurnClick()
		{
			if(!gamePhasesModule.CanEndTurn)
				return;
			gamePhasesModule.DeactivateSquareSelector();

			// Blocks repeat clicks but leaves the end-turn button visible.
			CannotEndTurn(false);
			ClearLineOfSightIcons();

			if(!CurrentHero.IsDead())
				OnUnusedActionTokensEvent.Invoke(new ReadOnlyCollection<ActionToken>(availableActions));

			if(gamePhasesModule.GameOver)
				GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Game_Over));
			else
				GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Exploration_Phase));
		}

		/// <summary>
		/// Tokens are reset before the next hero is selected, so the init event fires before the
		/// hero changes. If the hero is dead after OnActivationStart, a healing surge is tried, or
		/// the game ends. Otherwise the post-activation hooks run, turn controls are enabled and a
		/// mode is chosen. The tutorial is notified on every path.
		/// </summary>
		private IEnumerator StartNextHeroPhase()
		{
			availableActions.Clear();
			InitActionTokens();
			gamePhasesModule.SelectNextHero();
			gamePhasesModule.Hud.TogglePlayerHud(true);
			gamePhasesModule.Hud.ToggleCharacterHud(true);
			gamePhasesModule.Hud.SetActionMode(ActionMode.NONE);
			yield return gamePhasesModule.FocusCameraOnPosition(CurrentHero.Position);
			ShowCurrentHeroHighligh();

			yield return gamePhasesModule.CurrentHero.OnActivationStart();

			if(gamePhasesModule.CurrentHero.IsDead())
			{
				if(CanUseHealingSurge())
					GameEngine.CoroutineRunner.Invoke(UseHealingSurge());
				else
					GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Game_Over));
			}
			else
			{
				yield return gamePhasesModule.CurrentHero.OnPostActivationStart();

				gamePhasesModule.CanEndTurn = true;
				gamePhasesModule.CanQuit = true;
				if(CurrentHero.MustSkipTurn())
				{
					// Clearing first makes OnEndTurnClick report an empty list of unused tokens
					// for a skipped turn.
					availableActions.Clear();
					OnEndTurnClick();
				}
				else
					SetAvailableActionMode();
			}

			yield return GameEngine.Module<ITutorialModule>().NotifyTutorialEvent(Modules.Tutorial.ETutorialEvent.HeroPhaseStart);
		}

		private bool	CanUseHealingSurge()
		{
			// True if the shared surge pool is above zero or the hero has any spell carrying
			// HealingSurgeReplacerEffect.
			return gamePhasesModule.HealingSurgeNb > 0 || CurrentHero.GetSpellWithEffect(typeof(Effect.HealingSurgeReplacerEffect), true).Count > 0;
		}

		private IEnumerator UseHealingSurge()
		{
			// A replacer spell takes precedence over the shared pool, and only the first replacer
			// found is used.
			List<Modules.AttackSpell.UsableHeroAttackSpell> replacers = CurrentHero.GetSpellWithEffect(typeof(Effect.HealingSurgeReplacerEffect), true);
			if(replacers.Count > 0)
				yield return UseReplacerHealingSurge(replacers[0]);
			else
				yield return UseGenericHealingSurge();

			// After either kind of surge the hero waits two seconds, returns to Idle, and resumes
			// the same flow as a living hero in StartNextHeroPhase.
			yield return new WaitForSeconds(2f);
			CurrentHero.SetAnimatorTrigger("Idle");
			
			gamePhasesModule.CanEndTurn = true;
			gamePhasesModule.CanQuit = true;
			
			yield return gamePhasesModule.CurrentHero.OnPostActivationStart();

			// Unlike StartNextHeroPhase, tokens are not cleared here, so the unused-token event
			// carries whatever remains.
			if(CurrentHero.MustSkipTurn())
			{
				OnEndTurnClick();
			}
			else
				SetAvailableActionMode();
		}

		private IEnumerator UseReplacerHealingSurge(UsableHeroAttackSpell replacer)
		{
			yield return new WaitForSeconds(2f);
			CurrentHero.ShowFloatingText(I2.Loc.LocalizationManager.GetTermTranslation("InGame/HUD/Combat/LastStand_ID"), FloatingTextItem.FloatingTextType.Healing);
			// The replacer spell is cast with the hero as its only target and no square.
			yield return replacer.UseAttackSpell(CurrentHero, new List<IEntity> { CurrentHero }, null);
		}
		
		private IEnumerator UseGenericHealingSurge()
		{
			yield return new WaitForSeconds(1f);
			// Spends from both the phase module's surge count and the hero's own.
			gamePhasesModule.UseHealingSurge();
			gamePhasesModule.CurrentHero.UseHealingSurge();

			GameEngine.Module<IVfxModule>().SpawnVfx(CurrentHero.Position, new GenericId("FX_HealingSurge"), new VfxArguments { rotationOffset = new Vector3(0f, 0f, 0f), duration = 2f });
		}

		/// <summary>
		/// Every turn starts with exactly two tokens, so the hero can move twice or move once and
		/// act once.
		/// </summary>
		private void InitActionTokens()
		{
			availableActions.Clear();

			availableActions.Add(new ActionToken(ActionTokenType.Move));
			availableActions.Add(new ActionToken(ActionTokenType.MoveOrAction));
			OnActionTokensInitEvent(availableActions);
		}

		/// <summary>
		/// Stops any running interaction before ClearPhase(true) hides the HUD and locks the
		/// camera.
		/// </summary>
		public override IEnumerator ExitPhase()
		{
			yield return base.ExitPhase();
			if(interactCoroutine != null)
				GameEngine.CoroutineStopper.Invoke(interactCoroutine);
			ClearPhase(true);
		}

		/// <summary>
		/// CannotEndTurn runs after CancelCurrentHeroSpell because the cancel re-enables
		/// CanEndTurn; in this order, ending the turn stays blocked and the button is hidden.
		/// </summary>
		public override IEnumerator ForceCancelPhase()
		{
			yield return base.ForceCancelPhase();
			gamePhasesModule.DeactivateSquareSelector();

			if(!CurrentHero.IsDead())
				OnUnusedActionTokensEvent(new ReadOnlyCollection<ActionToken>(availableActions));

			CancelCurrentHeroSpell();
			CannotEndTurn();
		}

		private void CannotEndTurn(bool hideButton = true)
		{
			gamePhasesModule.CanEndTurn = false;
			if(hideButton)
				gamePhasesModule.Hud.HideEndTurnButton();
		}

		/// <summary>
		/// Removes hit chances, line-of-sight icons, the hero highlight, attack highlights and the
		/// move container. With hideUI false, as PausePhase uses it, the HUD stays but the end-turn
		/// button is hidden.
		/// </summary>
		public void ClearPhase(bool hideUI)
		{
			RemoveTargetHitChances();
			ClearLineOfSightIcons();
			RemoveCurrentHeroHighlight();
			RemoveAttackableTargetsVfx();
			selectedSquare = SquareId.Invalid;

			if(attackGizmos != null)
			{
				foreach(GameObject go in attackGizmos)
					UnityEngine.Object.Destroy(go);
				attackGizmos.Clear();
			}

			if(moveGizmo != null)
				UnityEngine.Object.Destroy(moveGizmo);
			moveGizmo = null;

			CannotEndTurn();
			
			HudScreen	ui = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
			if(hideUI)
			{
				ui.TogglePlayerHud(false);
				ui.UnregisterHeroPhaseToActionsDisplay(this);
				GameEngine.Module<ICameraModule>().ToggleCameraMovementLock(true);
				boardModule.ToggleVfxs(false);
				GameEngine.Module<IScreenModule>().UpdateCursor(ECursorType.Default);
			}
		}

		/// <summary>
		/// ContinuePhase is the counterpart; it re-enables the turn controls and recomputes the
		/// mode from the tokens left.
		/// </summary>
		public void PausePhase()
		{
			isPhasePaused = true;
			GameEngine.Module<IScreenModule>().UpdateCursor(ECursorType.Default);
			ClearPhase(false);
		}

		public void ContinuePhase()
		{
			gamePhasesModule.CanEndTurn = true;
			gamePhasesModule.CanQuit = true;
			SetAvailableActionMode();
			HudScreen	ui = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
			ui.TogglePlayerHud(true);
			ui.ToggleCharacterHud(true);
			isPhasePaused = false;
		}

		private void RemoveCurrentHeroHighlight()
		{
			if(currentHeroHighlightVFX != null)
			{
				currentHeroHighlightVFX.Dispose();
				currentHeroHighlightVFX = null;
			}
		}

		/// <summary>
		/// Each of countToRemove rounds removes the first token whose type matches, checking args
		/// in order, so args order is the priority. Example: args {Move, MoveOrAction}, count 2,
		/// tokens [Move, MoveOrAction] removes Move and then MoveOrAction. A round with no match
		/// removes nothing. The used event reports GetHighestPriorityTokenType(args), not the type
		/// of the removed token.
		/// </summary>
		public void RemoveOneActionTokenOfType(ActionTokenType[] args, int countToRemove)
		{
			for(int i = 0; i < countToRemove; i++)
			{
				foreach(ActionTokenType type in args)
				{
					ActionToken	t = availableActions.Find(x => x.Type == type);
					if(t != null)
					{
						availableActions.Remove(t);
						OnActionTokensUpdateEvent(availableActions);
						OnActionTokenUsedEvent(t, GetHighestPriorityTokenType(args));
						break;
					}
				}
			}
		}

		public int GetActionTokenCount(ActionTokenType tokenType)
		{
			return availableActions.Count(token => token.Type == tokenType);
		}

		/// <summary>
		/// Fixed priority Move, then Action, then MoveOrAction, whatever the order in the array. So
		/// removing a MoveOrAction token with {Action, MoveOrAction} reports Action.
		/// </summary>
		private ActionTokenType GetHighestPriorityTokenType(ActionTokenType[] token)
		{
			if(token.Contains(ActionTokenType.Move))
				return ActionTokenType.Move;
			if(token.Contains(ActionTokenType.Action))
				return ActionTokenType.Action;
			return ActionTokenType.MoveOrAction;
		}

		/// <summary>
		/// Moving is preferred. Power mode is chosen only when a spell or item is already selected.
		/// Otherwise the mode is NONE, and the turn ends by itself when the hero can neither move
		/// nor act and either has nothing usable, is in a tutorial, or is dead. Both Compute calls
		/// also publish their results on gamePhasesModule.
		/// </summary>
		private void SetAvailableActionMode()
		{
			bool	canMove = ComputeHeroCanMove();
			bool	canDoAction = ComputeHeroCanDoAction();

			if(canMove)
				SetActionMode(ActionMode.MOVE);
			else if(canDoAction && (CurrentHero.CurrentAttackSpell != null || CurrentHero.CurrentItemData != null))
				SetActionMode(ActionMode.POWER);
			else
			{
				SetActionMode(ActionMode.NONE);
				if(!CurrentHero.HasAvailablePowerOrItemToUse() || GameEngine.Module<ITutorialModule>().IsTutorialInProgress() || CurrentHero.IsDead())
				{
					if(gamePhasesModule.CanEndTurn && !canMove && !canDoAction) //To end turn automatically
						OnEndTurnClick();
				}
			}
		}

		/// <summary>
		/// Clears attack visuals and line-of-sight icons before showing the new mode. The stored
		/// square is then replayed through OnSquareSelected, so hover effects and the cursor match
		/// the new mode.
		/// </summary>
		private void SetActionMode(ActionMode actionMode)
		{
			HudScreen	hud = gamePhasesModule.Hud;
			hud.SetActionMode(actionMode);
			currentActionMode = actionMode;

			RemoveCurrentHeroValidAttackSquares();

			gamePhasesModule.ActivateSquareSelector();

			ClearLineOfSightIcons();
			switch(actionMode)
			{
				case ActionMode.MOVE:
					ShowCurrentHeroValidMoveSquares();
					break;
				case ActionMode.POWER:
					if(moveGizmo != null)
						UnityEngine.Object.Destroy(moveGizmo);
					ShowCurrentHeroValidAttackSquares();
					break;
				case ActionMode.NONE:
					if(moveGizmo != null)
						UnityEngine.Object.Destroy(moveGizmo);
					break;
				default:
					break;
			}
			OnSquareSelected(selectedSquare);
		}

		private BaseHero CurrentHero
		{
			get
			{
				return gamePhasesModule.CurrentHero;
			}
		}

		/// <summary>
		/// The highlight is spawned once per turn and afterwards only moved onto the hero.
		/// </summary>
		private void ShowCurrentHeroHighligh()
		{
			if(currentHeroHighlightVFX == null)
				currentHeroHighlightVFX = GameEngine.Module<IVfxModule>().SpawnVfx(CurrentHero.gameObject.transform, new GenericId("FX_ActiveCharacter"));
			if(currentHeroHighlightVFX != null)
				currentHeroHighlightVFX.gameObject.transform.position = CurrentHero.Position;
		}

		private void RemoveAttackableTargetsVfx()
		{
			if(attackableTargets != null)
			{
				foreach(GridZoneHighlight go in attackableTargets)
					gamePhasesModule.GridManager.RemoveHighlightedZone(go);
				attackableTargets.Clear();
			}
		}

		private void RemoveCurrentHeroValidAttackSquares()
		{
			RemoveAttackableTargetsVfx();

			if(attackGizmos != null)
			{
				foreach (GameObject go in attackGizmos)
					UnityEngine.Object.Destroy(go);
				attackGizmos.Clear();
			}
		}

		/// <summary>
		/// Shows nothing unless a spell is selected. Two red zones are added to attackableTargets:
		/// the default power squares, and every square owned by each target. Both target lists go
		/// through the spell's ValidateTargets before hit chances are shown.
		/// </summary>
		private void ShowCurrentHeroValidAttackSquares()
		{
			RemoveCurrentHeroValidAttackSquares();
			RemoveTargetHitChances();
			
			if(CurrentHero.CurrentAttackSpell != null)
			{
				ShowCurrentSpellValidSquares();
				availableTargets = CurrentHero.GetCurrentSpellTargets();
				availableTargetsWithoutLos = CurrentHero.GetCurrentSpellTargets(false) ;
				CurrentHero.CurrentAttackSpell.AttackSpell.ValidateTargets(CurrentHero, availableTargets);
				CurrentHero.CurrentAttackSpell.AttackSpell.ValidateTargets(CurrentHero, availableTargetsWithoutLos);
				ShowCurrentSpellHitChances();
				
				var targetSquares = new List<SquareId>();
				foreach (IEntity target in availableTargets)
					targetSquares.AddRange(PathfindingUtil.GetEntityOwnedSquares(target, boardModule.GetSquareIdFromEntity(target)));
					
				attackableTargets.Add(gamePhasesModule.GridManager.HighlightZone(targetSquares.ToArray(), gamePhasesModule.Config.moveHighlight, Color.red));
			}
		}

		private void ShowCurrentSpellValidSquares()
		{
			List<SquareId> targetSquares = CurrentHero.ComputeDefaultPowerTargetSquares();
			attackableTargets.Add(gamePhasesModule.GridManager.HighlightZone(targetSquares.ToArray(), gamePhasesModule.Config.moveHighlight, Color.red));
		}

		public void ShowSpellHitChances(AttackSpell.AttackSpell spell, List<IEntity> targets)
		{
			foreach(var target in targets)
				target.ToggleHitChance(true, spell.GetHitChance(CurrentHero, target));
		}

		private void ShowCurrentSpellHitChances()
		{
			foreach(var target in availableTargets)
				target.ToggleHitChance(true, CurrentHero.CurrentAttackSpell.AttackSpell.GetHitChance(CurrentHero, target));
		}

		/// <summary>
		/// Skips disposed entities, since the list can outlive targets removed from the board.
		/// </summary>
		public void RemoveTargetHitChances()
		{
			foreach(var target in availableTargets)
			{
				if(!target.IsDisposed)
					target.ToggleHitChance(false, 0);
			}
		}

		/// <summary>
		/// Draws one ring per usable move token, up to MaxMoveActionSpentPerInstance, and none if
		/// the hero cannot move. Ring i uses Speed multiplied by i minus squares already in earlier
		/// rings. Example: speed 4, two tokens, cap 2 gives ring 1 within 4 and ring 2 within 8 but
		/// beyond ring 1. MoveHighlightColor needs at least as many entries as rings.
		/// </summary>
		private void ShowCurrentHeroValidMoveSquares()
		{
			if(moveGizmo != null)
				UnityEngine.Object.Destroy(moveGizmo);

			int		actionTokenCount = availableActions.Count(token => token.Type == ActionTokenType.Move || token.Type == ActionTokenType.MoveOrAction);
			int		moveCoef = CurrentHero.CanMove() ? Mathf.Min(gamePhasesModule.MaxMoveActionSpentPerInstance, actionTokenCount) : 0;
			PathfindingRange	range = CurrentHero.Speed;

			var		alreadyMarkedSquares = new List<SquareId>();
			SquareId heroSquare = boardModule.GetSquareIdFromEntity(CurrentHero);

			moveGizmo = new GameObject("PathContainer");
			moveSquaresCache.Clear();

			for(int i = 1; i <= moveCoef; ++i)
			{
				var range_clone = range;
				range_clone.amount *= i;

				List<SquareId> moveSquares = boardModule.GetAvailableSquaresForMovement(CurrentHero, heroSquare, range_clone, CurrentHero.MoveFilter, true);

				for(int j = moveSquares.Count -1; j >= 0; j--)
				{
					if(alreadyMarkedSquares.Contains(moveSquares[j]))
						moveSquares.RemoveAt(j);
				}
				moveSquaresCache.Add(moveSquares);

				CreateValidPathVisual(moveSquares, moveGizmo, gamePhasesModule.MoveHighlightColor[i - 1]);
				alreadyMarkedSquares.AddRange(moveSquares);
			}
		}

		/// <summary>
		/// Uses the grid's move-range highlight, then overrides _Color through a property block on
		/// the first child renderer so each ring gets its own colour. Parenting to the container
		/// lets one Destroy remove every ring.
		/// </summary>
		private void CreateValidPathVisual(List<SquareId> moveSquares, GameObject container, Color color)
		{
			MaterialPropertyBlock	block = new MaterialPropertyBlock();
			GridZoneHighlight		zone = gamePhasesModule.GridManager.HighlightZone(moveSquares.ToArray(), gamePhasesModule.GridManager.moveRangeHightlight, color);
			Renderer				renderer = zone.GetComponentInChildren<Renderer>();

			renderer.GetPropertyBlock(block);
			block.SetColor("_Color", color);
			renderer.SetPropertyBlock(block);
			
			zone.gameObject.transform.SetParent(container.transform);
		}

		/// <summary>
		/// In move mode a click off the grid can still reach an object, because
		/// GetInteractableOnSquare falls back to a pointer raycast for an invalid square.
		/// </summary>
		public override void InvalidSquareClick()
		{
			base.InvalidSquareClick();

			switch(currentActionMode)
			{
				case ActionMode.MOVE:
					InteractWithAvailableObject(SquareId.Invalid);
					break;
			}
		}

		/// <summary>
		/// Move mode tries an interaction first and moves only if none started. Power mode casts on
		/// the square, and NONE allows interactions only.
		/// </summary>
		public override void SquareClick(SquareId squareId)
		{
			base.SquareClick(squareId);

			switch(currentActionMode)
			{
				case ActionMode.MOVE:
					if(!InteractWithAvailableObject(squareId))
						MoveCurrentHeroToSquare(squareId);
					break;
				case ActionMode.POWER:
					GameEngine.CoroutineRunner.Invoke(ActivatePowerOnSquare(squareId));
					break;
				case ActionMode.NONE:
					InteractWithAvailableObject(squareId);
					break;
			}
		}

		/// <summary>
		/// Ignored while a jump effect is in progress. An interaction needs an available action and
		/// an Action or MoveOrAction token. It spends one token (Action first), switches to NONE so
		/// clicks do nothing, and runs only the first available action.
		/// </summary>
		private bool InteractWithAvailableObject(SquareId squareId)
		{
			if(Effect.JumpEffect.jumpInProgress)
				return false;

			IInteractable	interactable = GetInteractableOnSquare(squareId);
			if(interactable != null && interactable is InteractableQuestItem)
				(interactable as InteractableQuestItem).DeactivateRim();
			if(interactable != null && interactable.GetAvailableActions(CurrentHero).Count > 0 && ComputeHeroCanDoAction())
			{
				List<InteractableAction> actions = interactable.GetAvailableActions(CurrentHero);
				if(actions.Count > 0)
				{
					RemoveOneActionTokenOfType(new [] { ActionTokenType.Action, ActionTokenType.MoveOrAction }, 1);
					SetActionMode(ActionMode.NONE);
					interactCoroutine = GameEngine.CoroutineRunner.Invoke(Interact(interactable, actions[0]));
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Ending the turn and quitting stay blocked until the interaction finishes. A pause during
		/// the interaction leaves them for ContinuePhase to restore.
		/// </summary>
		private IEnumerator Interact(IInteractable interactable, InteractableAction action)
		{
			CannotEndTurn();
			gamePhasesModule.CanQuit = false;
			yield return interactable.ApplyInteraction(action, CurrentHero);
			if(isPhasePaused)
				yield break;
			gamePhasesModule.CanEndTurn = true;
			gamePhasesModule.CanQuit = true;
			if(gamePhasesModule.GameOver)
				GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Game_Over));
			else
				SetAvailableActionMode();
		}

		/// <summary>
		/// On a valid square, the first IInteractable entity wins, and a quest item's rim is lit
		/// only when it has actions and the module's last HeroCanDoAction value allows it. With no
		/// such entity, or an invalid square, the nearest interactable hit by a ray from the mouse
		/// is returned.
		/// </summary>
		private IInteractable GetInteractableOnSquare(SquareId squareId)
		{
			if(squareId != SquareId.Invalid)
			{
				ReadOnlyCollection<IEntity>	entityList = boardModule.GetEntityOnSquare(squareId);
				foreach(IEntity e in entityList)
				{
					if(e is IInteractable)
					{
						if(e is InteractableQuestItem)
						{
							(e as InteractableQuestItem).DeactivateRim();
							if((e as IInteractable).GetAvailableActions(CurrentHero).Count > 0 && gamePhasesModule.HeroCanDoAction)
								(e as InteractableQuestItem).ActivateRim();
						}
						return e as IInteractable;
					}
				}
			}
			Ray		ray = GameEngine.Module<ICameraModule>().ScreenPointToRay(Input.mousePosition);
			int		mask = InteractableQuestItem.InteractablesLayerMask;
			RaycastHit[]	hits = Physics.RaycastAll(ray, float.MaxValue, mask);
			if(hits.Length > 0)
			{
				// Keeps the collider with the smallest hit distance, because RaycastAll does not
				// return hits sorted.
				float minDist = float.MaxValue;
				Collider	item = null;
				foreach(RaycastHit hit in hits) {
					if(hit.distance < minDist) {
						minDist = hit.distance;
						item = hit.collider;
					}
				}
				return InteractableQuestItem.GetInteractableItem(item);
			}
			return null;
		}

		/// <summary>
		/// Two passes: availableTargets decides whether the clicked area hits anything, and if not,
		/// nothing happens and power mode stays. When something is hit, the final list is rebuilt
		/// from availableTargetsWithoutLos for the same area.
		/// </summary>
		private IEnumerator ActivatePowerOnSquare(SquareId squareId)
		{
			BaseHero	currentHero = CurrentHero;
			var			targets = new List<IEntity>();
			if(availableTargets != null)
			{
				foreach(IEntity e in availableTargets)
				{
					if(IsTargetInAreaOfEffect(squareId, e, currentHero.CurrentAttackSpell.AreaOfEffect))
						targets.Add(e);
				}
				if(targets != null && targets.Count > 0)
				{
					targets.Clear();
					foreach(IEntity e in availableTargetsWithoutLos)
					{
						if(IsTargetInAreaOfEffect(squareId, e, currentHero.CurrentAttackSpell.AreaOfEffect))
							targets.Add(e);
					}

					// A selected item is removed from the inventory only when its spell is
					// rechargeable and its Charges value is below zero.
					if(CurrentHero.CurrentItemData != null && !currentHero.CurrentAttackSpell.NotRechargeable && currentHero.CurrentAttackSpell.AttackSpell.Charges < 0)
						RemoveUsedItemFromCurrentHero();

					if(currentHero.CurrentItemData != null)
						AnalyticsManager.UseItem(CurrentHero.CurrentItemData, 1);

					yield return ActivateCurrentAttackSpell(targets, currentHero, squareId);
				}
			}
		}

		/// <summary>
		/// Removes one unit of the selected item from the inventory tied to the hero's config
		/// entry.
		/// </summary>
		private void RemoveUsedItemFromCurrentHero()
		{
			BaseHero						currentHero = CurrentHero;
			IInventoryModule				inventoryModule = GameEngine.Module<IInventoryModule>();
			Entity.HeroConfigEntry			heroConfig = HeroUtil.GetHeroConfig(currentHero.Id);
			InventoryId						heroInventoryId = inventoryModule.GetHeroInventoryId(heroConfig.Hero);
			inventoryModule.RemoveItemFromInventory(currentHero.CurrentItemData.Id, heroInventoryId, 1);
		}
		
		/// <summary>
		/// Only costs for which CanPayCost returns true are deducted. Adrenaline comes off the game
		/// session, an attack action spends Action before MoveOrAction, and a move action spends
		/// Move before MoveOrAction.
		/// </summary>
		private void PayPowerCost(HeroAttackSpell spell)
		{
			foreach(AttackSpellCost cost in spell.Cost)
			{
				if(BaseAttackSpell.CanPayCost(cost))
					switch(cost.CostType)
					{
						case AttackSpellCost.ECostType.Adrenaline:
							GameEngine.Module<IGameSessionModule>().AddAdrenaline(-cost.CostQuantity);
							break;
						case AttackSpellCost.ECostType.AttackAction:
							RemoveOneActionTokenOfType(new [] { ActionTokenType.Action, ActionTokenType.MoveOrAction }, 1);
							break;
						case AttackSpellCost.ECostType.MoveAction:
							RemoveOneActionTokenOfType(new [] { ActionTokenType.Move, ActionTokenType.MoveOrAction }, 1);
							break;
					}
			}
		}

		/// <summary>
		/// Pays costs and switches to NONE before casting, so a second click cannot cast again. It
		/// then awaits the spell, pending spells and loot in that order before re-enabling turn
		/// controls. The coroutine handles are cleared afterwards so a later cancel does not stop
		/// finished routines.
		/// </summary>
		private IEnumerator ActivateCurrentAttackSpell(List<IEntity> targets, BaseHero currentHero, SquareId squareId)
		{
			RemoveTargetHitChances();
			
			AnalyticsManager.PowerUsed(currentHero.CurrentAttackSpell.AttackSpell.PowerType, currentHero.CurrentAttackSpell.Id.ToString());

			// The hero turns toward the first target unless the spell is self-cast or that target
			// is the hero.
			if(!currentHero.CurrentAttackSpell.AutoCastOnSelf && targets.Count > 0 && targets[0] != currentHero)
				currentHero.SetLookAtTarget(targets[0].Position);
			
			PayPowerCost(currentHero.CurrentAttackSpell.AttackSpell);
			SetActionMode(ActionMode.NONE);
			CannotEndTurn();
			gamePhasesModule.CanQuit = false;
			useCurrentSpellRoutine = GameEngine.CoroutineRunner.Invoke(currentHero.CurrentAttackSpell.UseAttackSpell(currentHero, targets, squareId));
			yield return useCurrentSpellRoutine;
			activatePendingSpellsRoutine = GameEngine.CoroutineRunner.Invoke(gamePhasesModule.ActivatePendingSpells());
			yield return activatePendingSpellsRoutine;
			yield return GameEngine.CoroutineRunner.Invoke(gamePhasesModule.LootKilledMonsters());
			gamePhasesModule.CanEndTurn = true;
			gamePhasesModule.CanQuit = true;
			useCurrentSpellRoutine = null;
			activatePendingSpellsRoutine = null;
			currentHero.SetCurrentAttackSpell(null);

			if(gamePhasesModule.GameOver)
				GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Game_Over));
			else
				SetAvailableActionMode();
		}

		/// <summary>
		/// Stops the cast and pending-spell coroutines, force-cancels the spell and clears it, then
		/// recomputes the mode.
		/// </summary>
		public void CancelCurrentHeroSpell()
		{
			if(useCurrentSpellRoutine != null)
				GameEngine.CoroutineStopper.Invoke(useCurrentSpellRoutine);
			if(activatePendingSpellsRoutine != null)
				GameEngine.CoroutineStopper.Invoke(activatePendingSpellsRoutine);
			gamePhasesModule.CanEndTurn = true;
			gamePhasesModule.CanQuit = true;
			if(CurrentHero.CurrentAttackSpell != null)
				CurrentHero.CurrentAttackSpell.ForceCancelSpell();
			CurrentHero.SetCurrentAttackSpell(null);
			SetAvailableActionMode();

			RemoveTargetHitChances();
		}

		/// <summary>
		/// A one-tile by one-tile area compares the tile of the clicked square with the tile under
		/// the target. An area measured in squares on both axes hits if any square the target owns
		/// lies in the computed area, so a two-square target counts if either square is inside.
		/// Mixed units return false.
		/// </summary>
		private bool IsTargetInAreaOfEffect(SquareId squareId, IEntity target, AreaOfEffect aoe)
		{
			var oneSquareAoe = new AreaOfEffect();
			oneSquareAoe.Height = new PathfindingRange(1, EDistanceUnit.Tile);
			oneSquareAoe.Width = new PathfindingRange(1, EDistanceUnit.Tile);
			if(aoe.Equals(oneSquareAoe)) //one square AoE uses tiles as unit
			{
				TileId	heroTile = boardModule.GetTileIdFromSquare(squareId);
				TileId	entityTile = boardModule.GetTileIdFromPosition(target.Position);
				return heroTile.Equals(entityTile);
			}
			
			if(aoe.Width.unit == EDistanceUnit.Square && aoe.Height.unit == EDistanceUnit.Square)
			{
				List<SquareId>	entitySquares = PathfindingUtil.GetEntityOwnedSquares(target, boardModule.GetSquareIdFromEntity(target));
				List<SquareId>	aoeSquares = PathfindingUtil.GetSquaresForAreaOfEffect(CurrentHero, squareId, aoe);
				return entitySquares.Any(id => aoeSquares.Contains(id));
			}

			return false;
		}

		/// <summary>
		/// Clicking the hero's own square, or a square no ring reaches, does nothing. Otherwise
		/// coef tokens are spent (Move first), the path is searched within Speed.amount times coef
		/// squares, and the square selector stays off until OnMovementDone.
		/// </summary>
		private void MoveCurrentHeroToSquare(SquareId squareId)
		{
			BaseHero currentHero = CurrentHero;
			SquareId heroSquare = boardModule.GetSquareIdFromEntity(currentHero);
			ClearPathVisual();
			
			if(squareId == heroSquare)
				return;

			int coef = GetRequiredActionForMove(heroSquare, squareId);
			if(coef > 0)
			{
				currentHero.NotifyMoveStart(heroSquare, squareId);
				
				PathfindingRange range = new PathfindingRange(currentHero.Speed.amount * coef, EDistanceUnit.Square);
				List<SquareId>	path = boardModule.GetPath(currentHero, heroSquare, squareId, currentHero.MoveFilter, range);

				CannotEndTurn();
				gamePhasesModule.CanQuit = false;
				RemoveOneActionTokenOfType(new [] { ActionTokenType.Move, ActionTokenType.MoveOrAction }, coef);
				SetActionMode(ActionMode.NONE);
				GameEngine.CoroutineRunner.Invoke(MoveOnPath(currentHero, path));
				gamePhasesModule.DeactivateSquareSelector();
			}
		}

		/// <summary>
		/// Returns the smallest multiple j of Speed whose reachable set contains the target, or -1.
		/// Example: speed 4 and a target six squares away with two tokens and cap 2 returns 2,
		/// costing both tokens.
		/// </summary>
		private int GetRequiredActionForMove(SquareId currentHeroSquare, SquareId target)
		{
			int		actionTokenCount = availableActions.Count(token => token.Type == ActionTokenType.Move || token.Type == ActionTokenType.MoveOrAction);
			int		moveCoef = Mathf.Min(gamePhasesModule.MaxMoveActionSpentPerInstance, actionTokenCount);

			for(int j = 1; j <= moveCoef; ++j)
			{
				PathfindingRange range = CurrentHero.Speed;
				range.amount *= j;

				List<SquareId> moveSquares = boardModule.GetAvailableSquaresForMovement(CurrentHero, currentHeroSquare, range, CurrentHero.MoveFilter, true);

				if(moveSquares.Contains(target))
					return j;
			}
			return -1;
		}

		/// <summary>
		/// A path needs a start and at least one step. Each step animates, notifies the hero,
		/// updates the board and awaits any board callback. Movement stops early if the entity dies
		/// or can no longer move. The tutorial hears MovementDone only after a full path.
		/// </summary>
		private IEnumerator MoveOnPath(IEntity entity, List<SquareId> path)
		{
			if(path == null || path.Count < 2)
				yield break;
			//Custom camera behavior for large entity or highly moving entity
			GameEngine.Module<ICameraModule>().HookMovementSphere(() => entity.Position);

			
			entity.NotifyMoveDone();
			if(entity.IsDead() || !entity.CanMove())
			{
				yield return OnMovementDone();
				yield break;
			}
			(entity as BaseCharacter).SetAnimatorTrigger("Run");

			if(path.Count > 0)
			{
				for(int i = 0; i < path.Count - 1; ++i)
				{
					yield return GameEngine.CoroutineRunner.Invoke(MoveFromSquareToSquare(entity, path[i], path[i + 1]));
					CurrentHero.NotifyMoveStep(path[i], path[i + 1]);
					Func<IEnumerator> onEntityMoveDone = boardModule.MoveEntityToSquare(path[i], path[i + 1], entity);
					if(onEntityMoveDone != null)
						yield return onEntityMoveDone();

					//Check for movement's end
					if(entity.IsDead() || !entity.CanMove())
					{
						// A dead entity is left as it is so the death animation is not replaced by
						// Idle.
						if(!entity.IsDead()) //Not to erase the death animation
							(entity as BaseCharacter).SetAnimatorTrigger("Idle");
						yield return OnMovementDone();
						yield break;
					}
				}
			}
			(entity as BaseCharacter).SetAnimatorTrigger("Idle");

			yield return OnMovementDone();
			yield return GameEngine.Module<ITutorialModule>().NotifyTutorialEvent(ETutorialEvent.MovementDone);
		}

		/// <summary>
		/// Waits for the hero's move-end hooks before restoring the selector and turn controls,
		/// then recomputes the mode and releases the camera hook.
		/// </summary>
		private IEnumerator OnMovementDone()
		{
			yield return CurrentHero.NotifyMoveEnd();
			gamePhasesModule.ActivateSquareSelector();
			gamePhasesModule.CanEndTurn = true;
			gamePhasesModule.CanQuit = true;
			SetAvailableActionMode();
			GameEngine.Module<ICameraModule>().ReleaseMovementSphere();
		}

		private void ClearPathVisual()
		{
			foreach(GameObject go in lastPathVisual)
				UnityEngine.Object.Destroy(go);
			lastPathVisual.Clear();
		}

		/// <summary>
		/// Moves at 3 units per second, facing the step direction. Example: squares 1.5 apart take
		/// about 0.5 seconds. The final Lerp ratio can exceed 1, but Vector3.Lerp clamps it, and
		/// the position is snapped to the end afterwards.
		/// </summary>
		private IEnumerator MoveFromSquareToSquare(IEntity entity, SquareId start, SquareId end)
		{
			float			speed = 3f;
			float			dist = 0f;
			float			ratio = 0f;
			var	startPos = boardModule.GetPositionFromSquareId(start);
			var	endPos = boardModule.GetPositionFromSquareId(end);
			var	totalDist = Vector3.Distance(startPos, endPos);
			var	dir = endPos - startPos;
			entity.Transform.rotation = Quaternion.LookRotation(dir);
			while(ratio <= 1f)
			{
				dist += speed * Time.deltaTime;
				ratio = dist / totalDist;
				entity.Position = Vector3.Lerp(startPos, endPos, ratio);
				yield return null;
			}
			entity.Position = endPos;
		}

		/// <summary>
		/// Ignored while ending the turn is blocked. A self-cast spell immediately clicks the
		/// hero's square, and a no-target spell casts with an empty list and no square, skipping
		/// the click.
		/// </summary>
		public override void OnPowerClick(AttackSpellId spellId)
		{
			if(!gamePhasesModule.CanEndTurn)
				return;

			if(CurrentHero.CanUseSpell(spellId))
			{
				if(CurrentHero.SetCurrentAttackSpell(spellId))
				{
					SetActionMode(ActionMode.POWER);
					if(CurrentHero.CurrentAttackSpell.AutoCastOnSelf)
						SquareClick(boardModule.GetSquareIdFromEntity(CurrentHero));
					else if(CurrentHero.CurrentAttackSpell.NoTarget)
						GameEngine.CoroutineRunner.Invoke(ActivateCurrentAttackSpell(new List<IEntity>(), CurrentHero, null));
				}
			}
		}

		/// <summary>
		/// Only consumable items with a spell and a payable cost are used. The item data is stored
		/// with the spell so ActivatePowerOnSquare can consume the item and report it.
		/// </summary>
		public override void OnItemClick(ItemId itemId)
		{
			if(!gamePhasesModule.CanEndTurn)
				return;
			IInventoryModule	inventory = GameEngine.Module<IInventoryModule>();
			ItemData			itemData = inventory.GetItemData(itemId);
			
			if(itemData.IsConsumable && itemData.AttackSpellId != null && BaseAttackSpell.CanPayCost(itemData.Cost))
			{
				CurrentHero.SetCurrentItemAttackSpell(itemData.AttackSpellId, itemData);
				SetActionMode(ActionMode.POWER);
				if(CurrentHero.CurrentAttackSpell.AutoCastOnSelf)
					SquareClick(boardModule.GetSquareIdFromEntity(CurrentHero));
			}
		}

		/// <summary>
		/// Waits for the spell request from the databases holder. If the cost can be paid, it wraps
		/// the request, sets it on the hero and enters power mode; otherwise it recomputes the
		/// mode.
		/// </summary>
		private IEnumerator PrepareItemAttackSpell(ItemData itemData)
		{
			IDatabasesHolder		dbHolder = GameEngine.Module<IDatabasesHolder>();
			IAttackSpellRequest		request = dbHolder.GetAttackSpellRequest(itemData.AttackSpellId);
			yield return request;
			if(request.attackSpell.CanPayCost())
			{
				var attackSpell = new UsableHeroAttackSpell(request);
				CurrentHero.SetCurrentItemAttackSpell(itemData.AttackSpellId, itemData);
				attackSpell.Init(CurrentHero);
				SetActionMode(ActionMode.POWER);
			}
			else
				SetAvailableActionMode();
		}

		/// <summary>
		/// Needs an action token; with no spell selected, power mode shows no targets.
		/// </summary>
		public override void OnDefaultPowerClick()
		{
			if(ComputeHeroCanDoAction())
				SetActionMode(ActionMode.POWER);
		}

		public override void CancelActionSpell()
		{
			RemoveTargetHitChances();
			CurrentHero.SetCurrentAttackSpell(null);
			SetAvailableActionMode();
			RemoveCurrentHeroValidAttackSquares();
		}

		/// <summary>
		/// Adds tokens one at a time with events for each; an amount of zero or below adds nothing.
		/// </summary>
		public override void AddActions(int amount, ActionTokenType type)
		{
			for(; amount > 0; amount--)
			{
				ActionToken t = new ActionToken(type);
				availableActions.Add(t);
				OnActionTokenAddedEvent(t);
				OnActionTokensUpdateEvent(availableActions);
			}
		}
		
		/// <summary>
		/// With update true only the cursor is refreshed. Otherwise pointer-over moves from the old
		/// square to the new one, and line-of-sight icons follow only in move mode.
		/// </summary>
		public override void OnSquareSelected(SquareId selected, bool update = false)
		{
			if(!update)
			{
				NotifyPointerOverEntities(selectedSquare, false);
				NotifyPointerOverEntities(selected, true);
				selectedSquare = selected;
				if(currentActionMode == ActionMode.MOVE)
					DisplayLineOfSightIcons();
			}

			GameEngine.Module<IScreenModule>().UpdateCursor(GetCursorType(selected));
		}

		/// <summary>
		/// Shows the interact cursor when the pointer or square has usable actions, except during a
		/// jump.
		/// </summary>
		private ECursorType GetCursorType(SquareId selected)
		{
			if(Effect.JumpEffect.jumpInProgress)
				return ECursorType.Default;
			var actions = GetActionsForSquare(selected);
			if(actions.Count > 0)
				return ECursorType.Interract;
			
			return ECursorType.Default;
		}

		private void NotifyPointerOverEntities(SquareId square, bool isEntering)
		{
			if(square == SquareId.Invalid)
				return;
			
			ReadOnlyCollection<IEntity>	entityList = boardModule.GetEntityOnSquare(square);
			foreach(IEntity e in entityList)
			{
				if(isEntering)
					e.OnPointerEnter();
				else
					e.OnPointerExit();
			}
		}

		/// <summary>
		/// The pointer raycast takes priority and updates the hit item's rim. The square's entities
		/// are checked only when no interactable item was hit.
		/// </summary>
		private List<InteractableAction> GetActionsForSquare(SquareId position)
		{
			if(!HeroCanDoAction)
				return new List<InteractableAction>();

			Ray		ray = GameEngine.Module<ICameraModule>().ScreenPointToRay(Input.mousePosition);
			int		mask = InteractableQuestItem.InteractablesLayerMask;
			RaycastHit[]	hits = Physics.RaycastAll(ray, float.MaxValue, mask);
			IInteractable	ret = null;
			if(hits.Length > 0)
			{
				float minDist = float.MaxValue;
				Collider	item = null;
				foreach(RaycastHit hit in hits) {
					if(hit.distance < minDist) {
						minDist = hit.distance;
						item = hit.collider;
					}
				}
				ret = InteractableQuestItem.GetInteractableItem(item);
				if(ret != null)
				{
					if(ret.GetAvailableActions(CurrentHero).Count > 0 && ComputeHeroCanDoAction())
						InteractableQuestItem.ActivateRim(item);
					else
						InteractableQuestItem.DeactivateRim(item);
				}
			}
			if(ret == null)
				ret = GetInteractableOnSquare(position);
			return ret != null ? ret.GetAvailableActions(CurrentHero) : new List<InteractableAction>(0);
		}

		private bool ComputeHeroCanMove()
		{
			// Needs a Move or MoveOrAction token, a hero that can move and is alive; the result is
			// also stored on gamePhasesModule for other readers.
			gamePhasesModule.HeroCanMove = availableActions.Find(x => x.Type == ActionTokenType.Move || x.Type == ActionTokenType.MoveOrAction) != null && CurrentHero.CanMove() && !CurrentHero.IsDead();
			return gamePhasesModule.HeroCanMove;
		}

		private bool ComputeHeroCanDoAction()
		{
			// Needs a MoveOrAction or Action token and a living hero; GetInteractableOnSquare
			// reads the stored flag.
			gamePhasesModule.HeroCanDoAction = availableActions.Find(x => x.Type == ActionTokenType.MoveOrAction || x.Type == ActionTokenType.Action) != null && !CurrentHero.IsDead();
			return gamePhasesModule.HeroCanDoAction;
		}

		/// <summary>
		/// Line of sight is checked from the hovered square, so icons preview what the hero would
		/// see after moving there. Both spawned monsters and the villain-phase list are checked.
		/// </summary>
		private void DisplayLineOfSightIcons()
		{
			if(selectedSquare == SquareId.Invalid)
			{
				ClearLineOfSightIcons();
				return;
			}
			List<IEntity>	monsters = gamePhasesModule.GetAllMonstersSpawned();
			foreach(IEntity monster in monsters)
				CheckIfMonsterIsInLineOfSight(monster);

			var villainPhaseMonsters = gamePhasesModule.GetMonsterListVilainPhase();
			foreach (BaseMonster monster in villainPhaseMonsters)
				CheckIfMonsterIsInLineOfSight(monster);
		}

		private void CheckIfMonsterIsInLineOfSight(IEntity monster)
		{
			if(!monster.IsDead()) {
				SquareId					monsterPosition = boardModule.GetSquareIdFromEntity(monster);
				var	target = PathfindingUtil.GetEntityOwnedSquares(monster, monsterPosition);
				// The non-short-circuit | evaluates every owned square; the result is true if any
				// of them is visible.
				bool	hasLos = target.Aggregate(false, (current, s) => current | boardModule.HasLineOfSight(selectedSquare, s, CurrentHero, CurrentHero.RangeFilter));
				
				var baseMonster = monster as BaseMonster;
				if(baseMonster != null)
					baseMonster.ToggleLineOfSightIcons(hasLos);
			}
		}

		/// <summary>
		/// Clears icons only on living BaseMonster entries among spawned monsters; the
		/// villain-phase list is not visited here.
		/// </summary>
		private void ClearLineOfSightIcons()
		{
			List<IEntity>	monsters = gamePhasesModule.GetAllMonstersSpawned();
			foreach(IEntity monster in monsters)
			{
				if(!monster.IsDead())
				{
					BaseMonster		m = monster as BaseMonster;
					if(m != null)
						m.ToggleLineOfSightIcons(false);
				}
			}
		}
	}
}

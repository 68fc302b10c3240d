/*
 * Board entity for a quest object that a character can activate, or destroy to end the game. A
 * static registry of InteractableItemVisual components lets it find its scene visual: a coroutine
 * raycasts upward through its position until it hits a registered collider, links both sides,
 * computes the board squares that visual covers, then runs a per-frame loop that clears the rim
 * highlight when the mouse leaves. Activation and destruction are broadcast through the static
 * OnQuestItemActivated event.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using static DiceRoller;
using Modules.Board;
using Modules.Character;
using Modules.Entity;
using UnityEngine;

namespace Modules.Quest
{
	public class InteractableQuestItem : BaseEntity, IInteractable
	{
		/// <summary>
		/// Shared by all items; visuals add themselves on Start, leave on destroy, and are never
		/// listed twice.
		/// </summary>
		static List<InteractableItemVisual> registeredItemVisual = new List<InteractableItemVisual>();
		public static int InteractablesLayerMask => 1 << LayerMask.NameToLayer("Interactables");

		public static void Register(InteractableItemVisual itemVisual)
		{
			if (!registeredItemVisual.Contains(itemVisual))
				registeredItemVisual.Add(itemVisual);
		}

		public static void Unregister(InteractableItemVisual itemVisual)
		{
			if (registeredItemVisual.Contains(itemVisual))
				registeredItemVisual.Remove(itemVisual);
		}

		/// <summary>
		/// Highlights visuals with this collider and clears the rim on all others, so only the
		/// hovered object glows.
		/// </summary>
		public static void ActivateRim(Collider collider)
		{
			foreach (InteractableItemVisual itemVisual in registeredItemVisual)
			{
				if (itemVisual.GetCollider() == collider)
					itemVisual.ActiveRim();
				else
					itemVisual.DeactivateRim();
			}
		}

		public void ActivateRim()
		{
			if (interactableVisual != null)
				interactableVisual.ActiveRim();
		}

		public void DeactivateRim()
		{
			if (interactableVisual != null)
				interactableVisual.DeactivateRim();
		}

		/// <summary>
		/// Linked item of the first visual with this collider; null if none matches or it is not
		/// linked yet.
		/// </summary>
		public static InteractableQuestItem GetInteractableItem(Collider collider)
		{
			foreach (InteractableItemVisual itemVisual in registeredItemVisual)
			if (itemVisual.GetCollider() == collider)
				return itemVisual.GetLinkedInteractableQuestItem();
			return null;
		}

		public static void DeactivateRim(Collider collider)
		{
			foreach (InteractableItemVisual itemVisual in registeredItemVisual)
			{
				if (itemVisual.GetCollider() == collider)
					itemVisual.DeactivateRim();
			}
		}

		/// <summary>
		/// Arguments are the item's id and whether it was destroyed. The empty default handler
		/// allows raising it with no subscribers.
		/// </summary>
		public static event System.Action<EntityId, bool> OnQuestItemActivated = (a, b) => { };

		bool activated;
		protected InteractableItemVisual interactableVisual;

		protected Coroutine updateInternalCoroutine;
		protected Coroutine linkCoroutine;
		protected List<SquareId> ownedSquares = new List<SquareId>();

		/// <summary>
		/// Waits for AddVisual to finish, then starts the linking search without waiting for it.
		/// </summary>
		public IEnumerator Start()
		{
			yield return GameEngine.CoroutineRunner.Invoke(AddVisual());
			
			linkCoroutine = GameEngine.CoroutineRunner.Invoke(LinkToInteractableVisual());
		}


		/// <summary>
		/// Each frame casts a 100-unit ray upward from 5 units below the item until it hits a
		/// registered visual's collider; the link, owned squares and hover loop are set up only
		/// then, and the search otherwise runs until OnDestroy stops it.
		/// </summary>
		IEnumerator LinkToInteractableVisual()
		{
			Vector3 dir = new Vector3(0, 1, 0);
			int layerMask = InteractablesLayerMask;
			RaycastHit hit;
			while (interactableVisual == null)
			{
				Debug.DrawRay(gameObject.transform.position + dir * -5, dir);
				if (Physics.Raycast(gameObject.transform.position + dir * -5, dir, out hit, 100, layerMask))
				{
					Collider collider = hit.collider;
					foreach (InteractableItemVisual itemVisual in registeredItemVisual)
					{
						if (itemVisual.GetCollider() == collider)
						{
							interactableVisual = itemVisual;
							itemVisual.LinkTo(this);
							Debug.Log("Visual found for " + this.gameObject.name);
							ownedSquares = ComputeOwnedSquare();
						}
					}
				}
				yield return null;
			}

			updateInternalCoroutine = GameEngine.CoroutineRunner.Invoke(Update_Internal());
		}

		/// <summary>
		/// Always includes the item's own square, then adds each square within one square of it
		/// whose upward ray hits this visual's collider, so a visual spanning two squares owns
		/// both.
		/// </summary>
		List<SquareId> ComputeOwnedSquare()
		{
			List<SquareId> ownedSquares = new List<SquareId>();
			IBoardModule board = GameEngine.Module<IBoardModule>();
			SquareId startId = board.GetSquareIdFromEntity(this);
			Vector3 dir = new Vector3(0, 1, 0);
			int layerMask = InteractablesLayerMask;

			ownedSquares.Add(startId);
			if (interactableVisual != null)
			{
				List<SquareId> sqId = board.GetSquaresInRange(this, startId, false, new PathfindingRange(1, EDistanceUnit.Square));
				foreach (SquareId id in sqId)
				{
					Vector3 position = board.GetPositionFromSquareId(id);
					if (Physics.Raycast(position + dir * -5, dir, out RaycastHit hit, 100, layerMask))
					{
						Collider collider = hit.collider;
						if (collider == interactableVisual.GetCollider() && !ownedSquares.Contains(id))
							ownedSquares.Add(id);
					}
				}
			}
			return ownedSquares;
		}

		/// <summary>
		/// The rim is cleared when the mouse ray hits nothing on the Interactables layer, or when a
		/// hit listed before this visual's collider belongs to another object.
		/// </summary>
		IEnumerator Update_Internal()
		{
			while(true)
			{
				if (interactableVisual != null)
				{
					Ray screenRay = GameEngine.Module<ICameraModule>().ScreenPointToRay(Input.mousePosition);
					int layerMask = InteractablesLayerMask;
					RaycastHit[] hit = Physics.RaycastAll(screenRay, float.MaxValue, layerMask);
					if (hit.Length > 0)
					{
						foreach (RaycastHit h in hit)
						{
							if (h.collider == interactableVisual.GetCollider())
								break;
							else
								interactableVisual.DeactivateRim();
						}
					}
					else
						interactableVisual.DeactivateRim();
				}

				yield return null;
			}
		}

		public virtual List<InteractableAction> GetAvailableActions(IEntity source)
		{
			List<InteractableAction> actions = new List<InteractableAction>();
			if (IsSourceInRange(source) && !activated)
				actions.Add(new InteractableAction("Activate", EInteractableActionType.ACTIVATE_QUEST_ITEM));
			return actions;
		}

		/// <summary>
		/// In range means on the item's square or within one square of any owned square; before
		/// linking, only the item's own square is the centre.
		/// </summary>
		protected bool IsSourceInRange(IEntity source)
		{
			IBoardModule board = GameEngine.Module<IBoardModule>();
			SquareId interactableItemSquareId = board.GetSquareIdFromEntity(this);
			SquareId sourceSquareId = board.GetSquareIdFromEntity(source);
			List<SquareId> squaresInRange = new List<SquareId>();

			if (ownedSquares.Count > 0)
			{
				foreach (SquareId id in ownedSquares)
					squaresInRange.AddRange(board.GetSquaresInRange(this, id, false, new PathfindingRange(1, EDistanceUnit.Square)));
			}
			else
				squaresInRange = board.GetSquaresInRange(this, interactableItemSquareId, false, new PathfindingRange(1, EDistanceUnit.Square));

			return squaresInRange.Contains(sourceSquareId) || interactableItemSquareId == sourceSquareId;
		}

		public virtual IEnumerator ApplyInteraction(InteractableAction action, IEntity source)
		{

			// The activated flag makes this fire the event only once; range is not checked here.
			if (action.Type == EInteractableActionType.ACTIVATE_QUEST_ITEM && !activated)
			{
				activated = true;
				if (interactableVisual)
					interactableVisual.Activate();
				OnQuestItemActivated(Id, false);
			}

			yield return null;
		}



		/// <summary>
		/// Any damage, of any amount, destroys the item.
		/// </summary>
		public override void ReceiveDamage(int damage, DiceRollResult rollResult, IEntity source, EAttackTags attackTags)
		{
			Die(source);
		}

		/// <summary>
		/// Broadcasts destruction and ends the game before the base class handles the death.
		/// </summary>
		public override void Die(IEntity source)
		{
			OnQuestItemActivated(Id, true);
			
			IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
			gamePhasesModule.GameOver = true;

			base.Die(source);
		}

		protected void QuestItemActivated()
		{
			OnQuestItemActivated(Id, false);
		}

		/// <summary>
		/// Stops the hover loop and the linking search, whichever are running, before base cleanup.
		/// </summary>
		protected override void OnDestroy()
		{
			if (updateInternalCoroutine != null)
			{
				GameEngine.CoroutineStopper.Invoke(updateInternalCoroutine);
				updateInternalCoroutine = null;
			}

			if (linkCoroutine != null)
			{
				GameEngine.CoroutineStopper.Invoke(linkCoroutine);
				linkCoroutine = null;
			}

			base.OnDestroy();
		}
	}
}

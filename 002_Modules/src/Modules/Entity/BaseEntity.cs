/*
 * Serves as the base MonoBehaviour for board entities. It holds serialized identity and
 * board-blocking settings, loads and owns a visual prefab from an asset bundle, and wraps that
 * visual's Animator. Its combat, status and stat members are virtual hooks that return neutral
 * defaults (0, null, false) for subclasses to override. Events let other code veto moves (every
 * OnMoveRequest handler must return true), force a skipped turn (any handler returning true) and
 * add attack bonuses (summed). The animator methods do nothing until AddVisual has finished, and
 * Dispose runs once, from an explicit call or OnDestroy, releasing the tooltip, asset requests and
 * visual before destroying the GameObject.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Core.Enum;
using Core.DataTypes;
using Core.Interface;
using Torrotor.Framework.AssetBundle;
using Core;
using System.Collections;

namespace Modules.Entity
{
	public class BaseEntity : MonoBehaviour , IEntity
	{
		#region Events
		public delegate bool OnMoveRequestEvent(bool displayLog);
		public delegate bool OnSkipTurnRequestEvent();
		public delegate void OnMoveDoneEvent();
		public delegate void OnMoveStepEvent(SquareId from, SquareId to);
		
		public delegate void OnStartMoveEvent(SquareId from, SquareId to);
		public delegate IEnumerator OnEndMoveEvent();

		public delegate void OnAfterSpellUsedEvent(Modules.AttackSpell.AttackSpell attackSpell, EHitResult result);
		public delegate void OnEntityDodgeEvent(BaseEntity entity);

		public event OnMoveRequestEvent OnMoveRequest;
		public event OnSkipTurnRequestEvent OnSkipTurnRequest;
		public event OnAfterSpellUsedEvent OnAfterSpellUsed;
		public static event OnEntityDodgeEvent OnEntityDodge;
		public event OnMoveDoneEvent OnMoveDone;

		public event OnStartMoveEvent OnMoveStart;
		public event OnMoveStepEvent OnMoveStep;
		public event OnEndMoveEvent OnMoveEnd;

		public event Func<IEntity, int> OnGetSpecialAttackBonus;

		/// <summary>
		/// Starts with an empty handler so Dispose can invoke it without a null check.
		/// </summary>
		public event Action<BaseEntity> OnDisposed = new Action<BaseEntity>((a) => {});
		#endregion

		#region Visual
		public GameObject Visual     { get { return visual; } }
		public bool        IsDisposed{ get ; private set; }

		/// <summary>
		/// Builds a new read-only wrapper on every call. animatorTriggers stays null until
		/// GetAnimatorData runs, so this is only usable after a visual has loaded; ResetAllTriggers
		/// reaches it only once animator is set, which happens in the same step.
		/// </summary>
		public ReadOnlyCollection<string> AnimatorTriggers { get { return new ReadOnlyCollection<string>(animatorTriggers); } }
		/// <summary>
		/// Returns the live list, but SetAnimatorTrigger replaces it with a new one, so a reference
		/// held by a caller stops receiving steps after the next trigger.
		/// </summary>
		public List<string> AnimationsTriggered { get { return animationsTriggered; } }

		#endregion

		#region Protected values.
		[SerializeField]
		private Core.DataTypes.EntityId id;
		[SerializeField]
		private TeamId teamId;
		[SerializeField]
		private Core.Enum.EEntityType type;
		[SerializeField]
		private int size = 1;
		[SerializeField, BitMask(typeof(EEntitySide))]
		private EEntitySide blockLineOfSight;
		[SerializeField, BitMask(typeof(EEntitySide))]
		private EEntitySide blockMovement;
		[SerializeField]
		private bool occupySquare;
		[SerializeField]
		protected bool canCastWhenDead;
		[SerializeField]
		protected bool skipCameraFocusOnTurn;

		[SerializeField]
		public AssetPath visualAsset;
		[SerializeField]
		protected float floatingTextOffset = 1.0f;

		protected Animator animator;
		protected GameObject visual;
		protected Modules.AlbeTiaStats.IStatsSystem stats;
		/// <summary>
		/// Each entity owns its own DiceRoller instance.
		/// </summary>
		private DiceRoller diceRoller = new DiceRoller();

		private List<string> animatorTriggers;
		private List<string> animationsTriggered = new List<string>();

		#endregion

		#region Properties
		[SerializeField]
		protected EntityGenericToolTipDisplayer genericToolTipInfos;

		public virtual AssetPath VisualAssetPath { get { return visualAsset; } }

		public EEntitySide BlockLineOfSight { get { return blockLineOfSight; } }
		public EEntitySide BlockMovement    { get { return blockMovement; } }
		public bool        OccupySquare     { get { return occupySquare; } set { occupySquare = value; } }

		public EEntityType Type      { get { return type; } }
		public EntityId    Id        { get { return id; } }
		public TeamId      TeamId    { get { return teamId; } }
		public int         Size      { get { return size; }}

		public Vector3   Position  { get { return transform.position; } set { transform.position = value; } }
		public Transform Transform { get { return transform; } }

		public DiceRoller Dice{ get { return diceRoller; } }

		/// <summary>
		/// The base entity has a range of zero squares; entities that move override this.
		/// </summary>
		public virtual Board.PathfindingRange Speed { get { return new Board.PathfindingRange(0, Board.EDistanceUnit.Square); } }

		public virtual Board.PathfindingFilter MoveFilter { get { return null; } }
		public virtual Board.PathfindingFilter RangeFilter { get { return null; } }
		
		public bool CanCastWhenDead { get { return canCastWhenDead; } }
		public bool SkipCameraFocusOnTurn { get { return skipCameraFocusOnTurn; } }

		#endregion

		#region Mono
		protected virtual void Awake()
		{
			// Gives the tooltip helper the transform it anchors the tooltip to; it must run before
			// any pointer event reaches that helper.
			genericToolTipInfos.Init(this.Transform);
		}
		#endregion

		#region Visual
		/// <summary>
		/// Keeps a second asset request that Dispose unloads, separate from the request that backs
		/// the visual.
		/// </summary>
		public void KeepAssetRequestReference(IAssetRequest<GameObject> reference)
		{
			assetRequestReference = reference;
		}
		/// <summary>
		/// Coroutine that does nothing when there is no path or the bundle name is empty, leaving
		/// visual and animator null. Otherwise it waits for the asset bundle request, then
		/// instantiates the prefab as a child at local origin, caches the animator data and
		/// subscribes to animation step events.
		/// </summary>
		public virtual IEnumerator AddVisual()
		{
			if (VisualAssetPath != null
				&& !string.IsNullOrEmpty(VisualAssetPath.AssetBundle))
			{
				var request = GameEngine.AssetBundleModule.GetAsset<GameObject>(VisualAssetPath);
				yield return request;

				// Dispose can run while the request is pending; this stops the prefab from being
				// instantiated under a disposed entity and releases the request instead.
				if (IsDisposed)
				{
					request.Unload();
					request = null;
					yield break;
				}

				visual = Instantiate<GameObject>(request.Asset);
				visual.transform.SetParent(transform);
				visual.transform.localPosition = Vector3.zero;

				// The request is retained so RemoveVisual or Dispose can unload the asset after
				// the instance is destroyed.
				visualAssetRequestReference = request;
				
				GetAnimatorData();
				
				var triggerAnimationComponent = visual.GetComponent<TriggerAnimationEvent>();
				if (triggerAnimationComponent != null)
				{
					visual.GetComponent<TriggerAnimationEvent>().AnimationStepReached += OnAnimationStepReached;
				}
			}
		}
		
		/// <summary>
		/// Records each step name the visual reports, building a log of steps reached since the
		/// last SetAnimatorTrigger.
		/// </summary>
		void OnAnimationStepReached(object sender, string trigger)
		{
			animationsTriggered.Add(trigger);
		}

		public virtual IEnumerator OnActivationStart() { yield break; }

		public virtual IEnumerator OnPostActivationStart() { yield break; }

		public virtual IEnumerator OnActivationEnd() { yield break; }
		#endregion

		#region Animator
		/// <summary>
		/// Caches the Animator and the names of its Trigger parameters. The list is created even
		/// when the visual has no Animator, so AnimatorTriggers is never null after a visual loads.
		/// </summary>
		void GetAnimatorData()
		{
			animator = Visual.GetComponent<Animator>();
			animatorTriggers = new List<string>();

			if (animator == null)
			{
				return;  //No animator on this visual.
			}

			foreach (var parameter in animator.parameters)
			{
			    if (parameter.type == AnimatorControllerParameterType.Trigger)
			    {
			        animatorTriggers.Add(parameter.name);
			    }
			}
		}

		/// <summary>
		/// Acts only when both the instance and its request exist. It unsubscribes from the step
		/// event first, then destroys the instance, unloads its source asset, and clears both
		/// references so a later call or Dispose does nothing more.
		/// </summary>
		public virtual void RemoveVisual()
		{
			if (Visual != null && visualAssetRequestReference != null)
			{
				var triggerAnimationComponent = visual.GetComponent<TriggerAnimationEvent>();
				if (triggerAnimationComponent != null)
				{
					visual.GetComponent<TriggerAnimationEvent>().AnimationStepReached -= OnAnimationStepReached;
				}

				Destroy(Visual);
				visualAssetRequestReference.Unload();
				visual = null;
				visualAssetRequestReference = null;
			}
		}

		/// <summary>
		/// Resets all pending triggers and starts a fresh step log before firing, so only the new
		/// animation's steps are recorded. It then runs any side effect tied to that trigger name.
		/// </summary>
		public virtual void SetAnimatorTrigger(string trigger)
		{
			if (animator == null)
			{
				return; //No animator here
			}

			ResetAllTriggers();
			animationsTriggered = new List<string>();
			animator.SetTrigger(trigger);
			
			OnSpecificAnimtrigger(trigger);
		}

		/// <summary>
		/// Jumps straight to a named state; unlike SetAnimatorTrigger, it neither resets triggers
		/// nor clears the step log.
		/// </summary>
		public virtual void SetAnimatorState(string stateName)
		{
			if (animator == null)
			{
				return; //No animator here
			}
			
			animator.Play(stateName);
		}

		/// <summary>
		/// Only "Dodge" has a side effect (floating text plus the static dodge event); any other
		/// trigger name is ignored here.
		/// </summary>
		void OnSpecificAnimtrigger(string trigger)
		{
			switch(trigger)
			{
				case "Dodge":
						ShowFloatingText(I2.Loc.ScriptLocalization.Get("InGame/HUD/Combat/Dodge_ID"),
                        	FloatingTextItem.FloatingTextType.Dodge);
						if (OnEntityDodge != null)
						{
							// OnEntityDodge is static, so each subscriber hears dodges from every
							// entity.
							OnEntityDodge.Invoke(this);
						}
					break;
			}
		}

		/// <summary>
		/// Clears every trigger parameter so a trigger set earlier but not yet consumed cannot fire
		/// alongside the next one.
		/// </summary>
		protected virtual void ResetAllTriggers()
		{
			if (animator == null)
			{
				return; //No animator here.
			}

			foreach (var trigger in AnimatorTriggers)
			{
				animator.ResetTrigger(trigger);
			}
		}
		#endregion

		#region Dispose
		/// <summary>
		/// The guard makes disposal run once. Destroying the GameObject at the end triggers
		/// OnDestroy, which calls Dispose again and returns here.
		/// </summary>
		public virtual void Dispose()
		{
			if (IsDisposed == true)
			{
				return;
			}

			IsDisposed = true;
			genericToolTipInfos.Dispose();

			// Unloads the request stored through KeepAssetRequestReference.
			if (assetRequestReference != null)
			{
				assetRequestReference.Unload();
			}
			
			// RemoveVisual unloads the request itself when the visual still exists.
			if (visualAssetRequestReference != null && Visual == null)
			{
				visualAssetRequestReference.Unload();
			}

			RemoveVisual();
			// Subscribers are notified before the Destroy call.
			OnDisposed.Invoke(this);
			GameObject.Destroy(gameObject);
		}
		#endregion
		#region Stats
		public virtual int GetAttackModifier(EPowerType powerType)   { return 0; } 
		public virtual int GetDamageModifier(EPowerType powerType)   { return 0; }

		/// <summary>
		/// The base entity supplies no coroutine for entities entering or leaving its square.
		/// </summary>
		public virtual Func<IEnumerator> EntityEnteredMySquare(IEntity entity) { return null; }
		public virtual Func<IEnumerator> EntityLeftMySquare(IEntity entity) { return null; }

		public virtual void SetLookAtTarget(Vector3 target) {}
		#endregion	

		#region Status
		public virtual IEnumerator ReceiveStatus(Core.DataTypes.StatusDataId statusId, Core.Interface.IEntity source, int overrideDuration = -1)
		{ yield return null; }

		public virtual void RemoveStatus(StatusDataId statusDataId) {}
		public virtual void RemoveAllStatus(bool hiddenRemoval) {}
		public virtual void RemoveStatus (StatusId statusId) {}
		public virtual void RemoveStatusStack(StatusDataId id, int stackCount) {}
		public virtual int GetStatusRemainingDuration(StatusDataId statusDataId) 
        { return 0; }

		public virtual ReadOnlyCollection<Modules.AlbeTiaStatus.StatusInfo> GetDispellableStatus()
		{ return null; }

		public virtual bool HasStatus(StatusDataId statusDataId)		
		{
			return false;
		}

		
		/// <summary>
		/// Rescales stats for the current difficulty while keeping the hit-point fraction. It
		/// records value/max, applies the type's modifiers and then the quest-scaled ones, and sets
		/// HP to the new max times that fraction. For example, 30/40 gives 0.75, and a new max of
		/// 60 yields 45. With no difficulty config, it returns before changing anything.
		/// </summary>
		protected virtual void ApplyModifiersFromDifficulty()
		{
			var gameSessionModule = GameEngine.Module<IGameSessionModule>();
			var hp = GetStatInfo(EStat.HitPoints);
			var originalHpPercentage = (float)hp.value / (float)hp.max;

			var progressionModule = GameEngine.Module<IProgressionModule>();
			var difficulty = progressionModule.GetDifficultyConfig(gameSessionModule.Difficulty);
			
			if (difficulty == null)
			{
				return;
			}

			ApplyScalingModifiers(difficulty.GetModifiers(Type));
			ApplyScalingModifiers(difficulty.GetScalingModifiers(Type, gameSessionModule.QuestScalingMultiplier));
			
			hp = GetStatInfo(EStat.HitPoints);
			// The int cast truncates: 0.75 × 61 = 45.75 becomes 45.
			this.stats.SetStatValue(EStat.HitPoints, (int)(hp.max * originalHpPercentage));
		}

		/// <summary>
		/// A null collection is skipped; otherwise each modifier is added to stats in order.
		/// </summary>
		private void ApplyScalingModifiers(ReadOnlyCollection<Modules.AlbeTiaStats.StatModifierInfo> modifiers)
		{
			if (modifiers != null)
			{
				foreach (var modifier in modifiers)
				{
					this.stats.AddModifier(modifier.Stat, modifier.Modifier);
				}
			}
		}
		#endregion

		#region Modifier

		public virtual int GetStat(EStat id) { return 0; }
        public virtual Modules.AlbeTiaStats.StatInfo GetStatInfo(EStat statType) { return default(Modules.AlbeTiaStats.StatInfo); }
        public virtual void AddValueToStat(EStat statType, int value) {}

		public virtual Core.DataTypes.StatModifierId AddModifier(EStat stat, Modules.AlbeTiaStats.StatModifier modifier)
        { return null; }

        public virtual void RemoveModifier(Core.DataTypes.StatModifierId id) {}

        #endregion

        #region Private methods

		public virtual bool IsDead() { return false; }

		public virtual void ReceiveDamage(int damage, DiceRoller.DiceRollResult rollResult, IEntity source, EAttackTags attackTags) {}

		public virtual void RestorHealth(int restored, IEntity source) {}

		public virtual void Die(IEntity source) {}

		/// <summary>
		/// ANDs every OnMoveRequest handler's answer. The non-short-circuit &amp; means every
		/// handler is still called after one returns false, each receiving displayLog. Handlers
		/// returning true, false, true give false, and a dead entity can never move; with no
		/// handlers only IsDead decides.
		/// </summary>
		public virtual bool CanMove(bool displayLog = true)
		{
			var result = true;
			if (OnMoveRequest != null)
			{
				result = OnMoveRequest.GetInvocationList().Aggregate(result, (current, method) =>
						 current & (bool)method.DynamicInvoke(displayLog));
			}
			return !IsDead() && result;
		}

		/// <summary>
		/// ORs every handler's answer, calling each one even after a true. No handlers means the
		/// turn is not skipped.
		/// </summary>
		public virtual bool MustSkipTurn()
		{
			bool result = false;
			if (OnSkipTurnRequest != null)
			{
				result = OnSkipTurnRequest.GetInvocationList().Aggregate(result, (current, method) =>
							current | (bool)method.DynamicInvoke());
			}
			return result;
		}

		/// <summary>
		/// Places the text floatingTextOffset units above the entity on the HUD screen.
		/// </summary>
		public void ShowFloatingText(string text, FloatingTextItem.FloatingTextType type)
		{
			Vector3 floatTextPosition = Position;
			floatTextPosition.y += floatingTextOffset;

			GameEngine.Module<IScreenModule>()
                    .GetScreen<HudScreen>(EScreen.Hud)
                    .AddFloatingText(floatTextPosition, text, type);
		}
		#endregion

		#region Notification
		public void NotifySpellUsed(Modules.AttackSpell.AttackSpell attackSpell, EHitResult result)
		{
			if (OnAfterSpellUsed != null)
			{
				OnAfterSpellUsed(attackSpell, result);
			}
		}

		public void NotifyMoveDone()
		{
			if (OnMoveDone != null)
			{
				OnMoveDone();
			}
		}

		public void NotifyMoveStart(SquareId from, SquareId to)
		{
			if (OnMoveStart != null)
			{
				OnMoveStart(from, to);
			}
		}

		public void NotifyMoveStep(SquareId from, SquareId to)
		{
			if (OnMoveStep != null)
			{
				OnMoveStep(from, to);
			}
		}

		/// <summary>
		/// Invoking the event calls each handler, but only the enumerator returned by the last one
		/// is yielded to the caller.
		/// </summary>
		public IEnumerator NotifyMoveEnd()
		{
			if (OnMoveEnd != null)
			{
				yield return OnMoveEnd();
			}
		}

		protected virtual void OnStatusModified(bool added, Modules.AlbeTiaStatus.StatusInfo info) { }

		/// <summary>
		/// Sums every handler's bonus against the target. For example, handlers returning 2 and 1
		/// give 3; with no handlers the bonus is 0.
		/// </summary>
		public int GetSpecialAttackBonus(IEntity target)
		{
			int cumulativeSpecialAttackBonus = 0;
			if(OnGetSpecialAttackBonus != null)
			{
				var system = OnGetSpecialAttackBonus.GetInvocationList();
				foreach(var function in system)
				{
					cumulativeSpecialAttackBonus += (int)function.DynamicInvoke(target);
				}
			}

			return cumulativeSpecialAttackBonus;
		}

		#endregion
		#region ToolTip Hovering

		public virtual void OnPointerEnter() { genericToolTipInfos.OnPointerEnter(); }

		public virtual void OnPointerExit() { genericToolTipInfos.OnPointerExit(); }

		public virtual void ToggleHitChance(bool isEnabled, int percent) { }

		#endregion

		/// <summary>
		/// Makes destruction from anywhere else, such as a scene unload or an outside Destroy,
		/// still release assets and notify OnDisposed.
		/// </summary>
		protected virtual void OnDestroy()
		{
			Dispose();
		}

	#region Hidden
		/// <summary>
		/// Request stored by KeepAssetRequestReference and unloaded only in Dispose.
		/// </summary>
		private IAssetRequest<GameObject> assetRequestReference;
		/// <summary>
		/// Request behind the current visual, set by AddVisual and cleared by RemoveVisual.
		/// </summary>
		private IAssetRequest<GameObject> visualAssetRequestReference;
	#endregion
	}
}

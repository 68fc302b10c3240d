using System;
using System.Collections;
using System.Collections.ObjectModel;
using UnityEngine;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using I2.Loc;
using Torrotor.Framework.AssetBundle;
using Modules.AlbeTiaStats;
using Modules.AlbeTiaStatus;
using Modules.Board;
using Modules.Entity;
using Modules.Reward;

namespace Modules.Character
{
	/// <summary>
	/// Base of heroes, monsters and fake entities: a board piece with stats, statuses, hit points
	/// and a life bar. It is dead while its hit points are 0 or less, so healing a dead character
	/// brings it back.
	/// </summary>
	public abstract class BaseCharacter : BaseEntity, IBaseCharacter
	{
		#region Events
		/// <summary>
		/// Returns the damage to pass on. Handlers run in subscription order, each receiving the
		/// previous one's result.
		/// </summary>
		public delegate int OnWillReceiveDamageEvent(int damage, BaseCharacter target, IEntity source, EAttackTags attackTags);
		public delegate void OnDamageReceivedEvent(DiceRoller.DiceRollResult rollResult, int damage, IEntity source, EAttackTags attackTags);

		public event OnWillReceiveDamageEvent OnWillReceiveDamage;
		public event OnDamageReceivedEvent OnDamageReceived;
		public event Action<BaseCharacter, IEntity> OnDie;
		public event Action<BaseCharacter> DeadAnimationOver;
		/// <summary>
		/// Each handler supplies a filter that is merged into MoveFilter.
		/// </summary>
		public event Func<PathfindingFilter> OnGetMoveFilter;

		/// <summary>
		/// Raised for every character, before the damage is taken from the hit points.
		/// </summary>
		public static event Action<DiceRoller.DiceRollResult, int, IEntity, BaseCharacter> OnDamageGivenToCharacter;
		public static event Action<BaseCharacter, int> OnHealingDoneToCharacter;
		public static event Action<BaseCharacter, IEntity> OnCharacterDie;
		/// <summary>
		/// Raised once a character has appeared, whether or not it played an intro animation.
		/// </summary>
		public static event Action<BaseCharacter> OnCharacterIntroAnimFinish;
		#endregion

		#region Serialized values
		[SerializeField, LocId]
		protected string nameLocId;
		[SerializeField, LocId]
		protected string descriptionLocId;
		[SerializeField]
		protected KillReward killReward;

		[SerializeField]
		protected AssetPath lifeBarAsset;
		[SerializeField]
		protected Transform lifeBarAnchor;

		[SerializeField]
		protected EntityIntroAnimation introAnimation;

		/// <summary>
		/// Played on death. DeadAnimationOver is raised when the visual sends deathDoneEvent, or
		/// after deathAnimationTimeout seconds if it never does (no visual, no animator).
		/// </summary>
		[SerializeField]
		protected string deathTrigger = "Death";
		[SerializeField]
		protected string deathDoneEvent = "DeathDone";
		[SerializeField]
		protected float deathAnimationTimeout = 5f;

		[SerializeField]
		protected float rotationSpeed = 10f;
		[SerializeField]
		protected PathfindingFilter moveFilter = new PathfindingFilter();
		[SerializeField]
		protected PathfindingFilter rangeFilter = new PathfindingFilter();
		#endregion

		#region Protected values
		protected InventoryId inventoryId;
		protected LifeBarItem lifeBar;
		protected StatusSystem status;

		private ICharacterRotator rotator;

		/// <summary>
		/// Made on first use, so a FakeEntity, which skips this class's Awake, can still be turned.
		/// </summary>
		private ICharacterRotator Rotator
		{
			get { return rotator ?? (rotator = new CharacterRotator(transform, rotationSpeed)); }
		}
		#endregion

		#region Properties
		public string NameLocId { get { return nameLocId; } }
		public string DescriptionLocId { get { return descriptionLocId; } }
		public KillReward KillReward { get { return killReward; } }
		public StatusSystem StatusSystem { get { return status; } }
		public bool HasIntroAnimation { get { return introAnimation != null; } }

		public InventoryId InventoryId
		{
			get { return inventoryId; }
			set { inventoryId = value; }
		}

		public override PathfindingRange Speed { get { return new PathfindingRange(GetStat(EStat.Speed), EDistanceUnit.Square); } }

		/// <summary>
		/// The character's own filter, or, while statuses add filters, a copy with theirs merged
		/// in. The copy keeps the character's dodge settings.
		/// </summary>
		public override PathfindingFilter MoveFilter
		{
			get
			{
				if (OnGetMoveFilter == null)
				{
					return moveFilter;
				}

				PathfindingFilter filter = moveFilter.Clone();
				filter.dodgeValidation = moveFilter.dodgeValidation;
				filter.dodgeConfirmation = moveFilter.dodgeConfirmation;
				foreach (Func<PathfindingFilter> getFilter in OnGetMoveFilter.GetInvocationList())
				{
					filter.Merge(getFilter());
				}
				return filter;
			}
		}

		public override PathfindingFilter RangeFilter { get { return rangeFilter; } }
		#endregion

		#region Mono
		/// <summary>
		/// Sets up the stats and the status system, then applies the difficulty modifiers.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			stats = GetComponent<IStatsSystem>();
			stats.Init();
			stats.RegisterStatModifiedEvent(EStat.HitPoints, OnHitPointsModified);

			status = new StatusSystem(this);
			status.OnStatusModified += OnStatusModified;

			ApplyModifiersFromDifficulty();
		}

		protected virtual void Update()
		{
			Rotator.UpdateRotation();
		}
		#endregion

		#region Visual
		/// <summary>
		/// The life bar follows the visual: it is added after it and removed with it.
		/// </summary>
		public override IEnumerator AddVisual()
		{
			yield return base.AddVisual();
			yield return InstantiateHpBar();
		}

		/// <summary>
		/// A hidden HUD has already disposed its life bars, so the bar is only let go then.
		/// </summary>
		public override void RemoveVisual()
		{
			base.RemoveVisual();
			if (lifeBar != null)
			{
				var screenModule = GameEngine.Module<IScreenModule>();
				if (screenModule.IsShown(EScreen.Hud))
				{
					screenModule.GetScreen<HudScreen>(EScreen.Hud).RemoveLifeBar(lifeBar);
				}
				lifeBar = null;
			}
		}

		/// <summary>
		/// Adds a HUD life bar anchored on lifeBarAnchor; a character with no life bar asset, or
		/// shown while no HUD is loaded (a hero on a menu screen), gets none.
		/// </summary>
		protected virtual IEnumerator InstantiateHpBar()
		{
			var screenModule = GameEngine.Module<IScreenModule>();
			if (lifeBarAsset == null || string.IsNullOrEmpty(lifeBarAsset.AssetBundle) || !screenModule.IsScreenLoaded(EScreen.Hud))
			{
				yield break;
			}

			var hudScreen = screenModule.GetScreen<HudScreen>(EScreen.Hud);
			yield return hudScreen.AddLifeBar(this, lifeBarAsset, lifeBarAnchor, (bar) => { lifeBar = bar; });

			var hp = GetStatInfo(EStat.HitPoints);
			lifeBar.UpdateHealthBar(hp.value, hp.max);
		}

		private void OnHitPointsModified(int current, int min, int max)
		{
			if (lifeBar != null)
			{
				lifeBar.UpdateHealthBar(current, max);
			}
		}

		public override void SetLookAtTarget(Vector3 target)
		{
			Rotator.SetLookAtTarget(target, true);
		}

		/// <summary>
		/// In cinematic mode, plays the intro trigger and camera animation and shows the name, then
		/// waits for the visual's done event, for at most IntroductionDuration seconds.
		/// midAnimationAction runs at that point, while the camera still shows the character.
		/// </summary>
		public IEnumerator PlayIntroAnim(Action midAnimationAction = null, bool displayName = true)
		{
			var hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
			yield return hudScreen.ToggleCinematicMode(true);

			introAnimation.PlayCameraAnim(Type == EEntityType.Villain);
			SetAnimatorTrigger(introAnimation.AnimationTrigger);
			if (displayName)
			{
				hudScreen.ToggleVilainName(true, nameLocId);
			}

			float waitingTime = 0f;
			while (!AnimationsTriggered.Contains(introAnimation.OnDoneEvent) && waitingTime < introAnimation.IntroductionDuration)
			{
				waitingTime += Time.deltaTime;
				yield return null;
			}

			if (midAnimationAction != null)
			{
				midAnimationAction();
			}

			if (displayName)
			{
				hudScreen.ToggleVilainName(false, nameLocId);
			}
			yield return introAnimation.Dispose();
			yield return hudScreen.ToggleCinematicMode(false);

			if (OnCharacterIntroAnimFinish != null)
			{
				OnCharacterIntroAnimFinish(this);
			}
		}

		public void OnCharacterSpawnWithoutAnimation()
		{
			if (OnCharacterIntroAnimFinish != null)
			{
				OnCharacterIntroAnimFinish(this);
			}
		}
		#endregion

		#region Activation
		/// <summary>
		/// The regen modifiers apply at the start of each of the character's turns.
		/// </summary>
		public override IEnumerator OnActivationStart()
		{
			stats.ApplyRegen();
			yield return status.OnOwnerActivation();
		}

		public override IEnumerator OnPostActivationStart()
		{
			yield return status.OnOwnerPostActivation();
		}

		/// <summary>
		/// Each status loses one turn of duration here.
		/// </summary>
		public override IEnumerator OnActivationEnd()
		{
			yield return status.OnOwnerDeactivation();
		}
		#endregion

		#region Stats
		public override int GetAttackModifier(EPowerType powerType) { return base.GetAttackModifier(powerType) + GetStat(EStat.AttackBonus); }
		public override int GetDamageModifier(EPowerType powerType) { return base.GetDamageModifier(powerType) + GetStat(EStat.DamageBonus); }

		public override int GetStat(EStat id) { return stats.GetStatValue(id); }
		public override StatInfo GetStatInfo(EStat statType) { return stats.GetStatInfo(statType); }
		public override void AddValueToStat(EStat statType, int value) { stats.AddToStatValue(statType, value); }
		public override StatModifierId AddModifier(EStat stat, StatModifier modifier) { return stats.AddModifier(stat, modifier); }
		public override void RemoveModifier(StatModifierId id) { stats.RemoveModifier(id); }

		public void RegisterStatModifiedEvent(EStat stat, Stat.OnStatModified callback)
		{
			stats.RegisterStatModifiedEvent(stat, callback);
		}

		public void UnRegisterStatModifiedEvent(EStat stat, Stat.OnStatModified callback)
		{
			stats.UnregisterStatModifiedEvent(stat, callback);
		}
		#endregion

		#region Status
		public override IEnumerator ReceiveStatus(StatusDataId statusId, IEntity source, int overrideDuration = -1)
		{
			yield return status.AddStatus(statusId, source, overrideDuration);
		}

		public override void RemoveStatus(StatusDataId statusDataId) { status.RemoveAllStatusOfType(statusDataId); }
		public override void RemoveAllStatus(bool hiddenRemoval) { status.RemoveAllStatus(hiddenRemoval); }
		public override void RemoveStatus(StatusId statusId) { status.RemoveStatus(statusId); }
		public override void RemoveStatusStack(StatusDataId id, int stackCount) { status.RemoveStatusStack(id, stackCount); }
		public override int GetStatusRemainingDuration(StatusDataId statusDataId) { return status.GetStatusRemainingDuration(statusDataId); }
		public override ReadOnlyCollection<StatusInfo> GetDispellableStatus() { return status.GetDispellableStatus(); }
		public override bool HasStatus(StatusDataId statusDataId) { return status.HasStatus(statusDataId); }

		/// <summary>
		/// A received status shows its name as floating text, unless it is hidden.
		/// </summary>
		protected override void OnStatusModified(bool added, StatusInfo info)
		{
			if (added && !info.Data.HideStatus)
			{
				ShowFloatingText(LocalizationManager.GetTermTranslation(info.Data.TitleId),
					info.Data.Benefic ? FloatingTextItem.FloatingTextType.GoodStatus : FloatingTextItem.FloatingTextType.BadStatus);
			}
		}
		#endregion

		#region Health
		public override bool IsDead()
		{
			return GetStat(EStat.HitPoints) <= 0;
		}

		/// <summary>
		/// The OnWillReceiveDamage handlers change the damage first, and a result below 0 counts
		/// as 0. Then the damage is announced, taken from the hit points and reported through
		/// OnDamageReceived; the character dies if no hit points are left.
		/// </summary>
		public override void ReceiveDamage(int damage, DiceRoller.DiceRollResult rollResult, IEntity source, EAttackTags attackTags)
		{
			if (OnWillReceiveDamage != null)
			{
				foreach (OnWillReceiveDamageEvent handler in OnWillReceiveDamage.GetInvocationList())
				{
					damage = handler(damage, this, source, attackTags);
				}
			}
			damage = Mathf.Max(0, damage);

			if (OnDamageGivenToCharacter != null)
			{
				OnDamageGivenToCharacter(rollResult, damage, source, this);
			}

			stats.AddToStatValue(EStat.HitPoints, -damage);
			ShowFloatingText(damage.ToString(), rollResult.hitResult == EHitResult.CriticalHit
				? FloatingTextItem.FloatingTextType.Crit : FloatingTextItem.FloatingTextType.Damage);

			if (OnDamageReceived != null)
			{
				OnDamageReceived(rollResult, damage, source, attackTags);
			}

			if (IsDead())
			{
				Die(source);
			}
		}

		public override void RestorHealth(int restored, IEntity source)
		{
			stats.AddToStatValue(EStat.HitPoints, restored);
			ShowFloatingText(restored.ToString(), FloatingTextItem.FloatingTextType.Healing);

			if (OnHealingDoneToCharacter != null)
			{
				OnHealingDoneToCharacter(this, restored);
			}
		}

		/// <summary>
		/// Sets the hit points to 0, so a kill that did not come from damage also leaves the
		/// character dead, raises OnDie and OnCharacterDie, then plays the death animation.
		/// </summary>
		public override void Die(IEntity source)
		{
			stats.SetStatValue(EStat.HitPoints, 0);

			if (OnDie != null)
			{
				OnDie(this, source);
			}
			if (OnCharacterDie != null)
			{
				OnCharacterDie(this, source);
			}

			StartCoroutine(PlayDeathAnimation());
		}

		private IEnumerator PlayDeathAnimation()
		{
			SetAnimatorTrigger(deathTrigger);

			float waitingTime = 0f;
			while (!AnimationsTriggered.Contains(deathDoneEvent) && waitingTime < deathAnimationTimeout)
			{
				waitingTime += Time.deltaTime;
				yield return null;
			}

			if (DeadAnimationOver != null)
			{
				DeadAnimationOver(this);
			}
		}
		#endregion

		#region Interaction
		public override void ToggleHitChance(bool isEnabled, int percent)
		{
			if (lifeBar != null)
			{
				lifeBar.LifeBar.ToggleHitChance(isEnabled, percent);
			}
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Statuses are removed without events first, so none stays subscribed to anything. A
		/// FakeEntity skips this Awake and has no status system.
		/// </summary>
		public override void Dispose()
		{
			if (IsDisposed)
			{
				return;
			}

			if (status != null)
			{
				status.RemoveAllStatus(true);
			}
			stats.UnregisterStatModifiedEvent(EStat.HitPoints, OnHitPointsModified);
			base.Dispose();
		}
		#endregion
	}
}

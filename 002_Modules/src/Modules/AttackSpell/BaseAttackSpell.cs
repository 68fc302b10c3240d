/*
 * Serves as the inspector-configured base of every attack spell: it holds identity, text keys,
 * flags, effect lists per outcome and costs, and exposes them through read-only getters.
 * Subclasses supply UseAttackSpell, while Init can cast the spell on its owner at once. Cost
 * checks read the current hero phase's action tokens and the session adrenaline, and target
 * validation runs the configured conditions.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Core.Enum;
using Modules.Effect;
using System.Collections;
using Modules.Behaviours.Conditions;
using System.Collections.ObjectModel;
using System.Linq;

namespace Modules.AttackSpell
{
	/// <summary>
	/// Base class for all attack spells
	/// </summary>
	public abstract class BaseAttackSpell : MonoBehaviour, IBaseAttackSpell
	{
		#region public inspector attributes

		[Header("General")]
		[IdFromDatabase(typeof(AttackSpellId))]
		[SerializeField]
		protected AttackSpellId id;
		[IdFromDatabase(typeof(IconId))]
		[SerializeField]
		protected IconId icon;
		[SerializeField]
		protected bool noFrameIcon;
		[SerializeField]
		protected EPowerType powerType;
		[SerializeField]
		protected EPowerSubType powerSubType;
		[Header("Info")]
		[LocId]
		[SerializeField]
		protected string title;
		[LocId]
		[SerializeField]
		protected string description;
		[LocId]
		[SerializeField]
		protected string targetDescription;
		[LocId]
		[SerializeField]
		protected string specialEffectDescription;
		[SerializeField]
		protected bool repeatAnimation;
		/// <summary>
		/// When set, no dice are rolled and every target is hit; GetHitChance then reports 100.
		/// </summary>
		[SerializeField]
		protected bool autoHit;
		[SerializeField]
		protected bool isPassive;
		[SerializeField]
		protected bool useOnInit;
		[SerializeField]
		protected List<BaseBehaviourCondition> targetValidation;
		/// <summary>
		/// Alternative payment options; see CanPayCost.
		/// </summary>
		[SerializeField]
		protected List<AttackSpellCost> cost = new List<AttackSpellCost>();
		[SerializeField]
		protected List<BaseEffect> baseEffects;
		[SerializeField]
		protected List<BaseEffect> missEffects;
		[SerializeField]
		protected List<BaseEffect> hitEffects;
		[SerializeField]
		protected List<BaseEffect> critEffects;
		[SerializeField]
		protected int attackBonus;
		[SerializeField]
		private EEntitySide targetSide;

		[Header("Logic")]
		[Range(1, 10)]
		[SerializeField]
		protected int logicOccurences = 1;
		[SerializeField]
		protected bool excludeSelf = true;
		[SerializeField]
		protected bool useLos = true;
		[Range(1, 21)]
		[SerializeField]
		protected int minCritValue = 20;

		[Header("Log")]
		[SerializeField]
		protected bool isItemSpell;

		[SerializeField]
		protected bool isPhysicalAttack;

		[SerializeField]
		protected bool isActionSpell;

		[SerializeField]
		protected bool isSpellHidden;
        #endregion

        #region public static actions
        /// <summary>
        /// Both static events start with empty handlers, so they hold a delegate even before anyone
        /// subscribes.
        /// </summary>
        public static AttackSpellCompleteEvent OnAttackSpellComplete = (a, b) => { };
		public static AttackSpellEvent OnAttackSpellCast = (a) => { };
		#endregion

		#region protected fields
		protected Coroutine resultCoroutine;
		protected IEntity source;
		protected List<IEntity> targets;
        protected SquareId squareId;
		#endregion

		#region getters

		public AttackSpellId Id { get { return id; } }
		public int LogicOccurences { get { return logicOccurences; } }
		public bool RepeatAnimation { get { return repeatAnimation; } }
		/// <summary>
		/// Each getter wraps the serialized list in a new read-only view on every call; the view
		/// reflects the list but cannot change it.
		/// </summary>
		public ReadOnlyCollection<BaseEffect> BaseEffects { get { return new ReadOnlyCollection<BaseEffect>(baseEffects); } }
		public ReadOnlyCollection<BaseEffect> MissEffects { get { return new ReadOnlyCollection<BaseEffect>(missEffects); } }
		public ReadOnlyCollection<BaseEffect> HitEffects { get { return new ReadOnlyCollection<BaseEffect>(hitEffects); } }
		public ReadOnlyCollection<BaseEffect> CritEffects { get { return new ReadOnlyCollection<BaseEffect>(critEffects); } }
		public IEntity Source { get { return source; } }
		public ReadOnlyCollection<IEntity> Targets { get { return new ReadOnlyCollection<IEntity>(targets); } }
		public EEntitySide TargetSide { get { return targetSide; } }
		public EPowerType PowerType { get { return powerType; } }
		public EPowerSubType PowerSubType { get { return powerSubType; } }
		public IconId Icon { get { return icon; } }

		public bool NoFrameIcon { get { return noFrameIcon; } }
		public string Title { get { return title; } }
		public string Description { get { return description; } }
		public string TargetDescription { get { return targetDescription; } }
		public string SpecialEffectDescription { get { return specialEffectDescription; } }
		public bool AutoHit { get { return autoHit; } }
		public bool ExcludeSelf { get { return excludeSelf; } }

		public bool IsPassive { get { return isPassive; } }
		public bool IsItemSpell { get { return isItemSpell; } }
		public bool IsPhysicalAttack { get { return isPhysicalAttack; } }
		public bool IsActionSpell { get { return isActionSpell; } }
		public bool IsSpellHidden { get { return isSpellHidden; } }
		public bool UseLos { get { return useLos; } }
        public ReadOnlyCollection<AttackSpellCost> Cost { get { return new ReadOnlyCollection<AttackSpellCost>(cost); } }

		#endregion

		#region public methods

		public abstract IEnumerator UseAttackSpell(IEntity source, List<IEntity> targets, SquareId squareId = null);

		/// <summary>
		/// When useOnInit is set, the spell is cast at once with the owner as both source and only
		/// target.
		/// </summary>
		public virtual void Init(IEntity owner)
		{
			if (useOnInit)
			{
				GameEngine.CoroutineRunner.Invoke(UseAttackSpell(owner, new List<IEntity> { owner }));
			}
		}

		public bool HasEffect(System.Type effectType)
		{
			return HasEffect(effectType, BaseEffects) || HasEffect(effectType, MissEffects) || HasEffect(effectType, HitEffects) || HasEffect(effectType, CritEffects);
		}

		/// <summary>
		/// Compares exact runtime types, so an effect derived from effectType does not match.
		/// </summary>
		private bool HasEffect(System.Type effectType, ReadOnlyCollection<Effect.BaseEffect> effects)
		{
			if (effects.Count == 0)
				return false;
			foreach (var e in effects)
			{
				if (e.GetType() == effectType)
					return true;
			}
			return false;
		}

		/// <summary>
		/// An empty cost list is free; otherwise the cost items are alternatives and any single
		/// payable one is enough.
		/// </summary>
		public bool CanPayCost()
		{
			if (Cost.Count == 0)
				return true;
			return Cost.Any(CanPayCost);
		}

		/// <summary>
		/// Outside a HeroPhase every token count stays 0, so action and move costs pass only when
		/// their quantity is 0 or less. Action and move costs accept either their own tokens or
		/// MoveOrAction tokens, each compared alone and not summed: one Action and one MoveOrAction
		/// token do not cover a cost of 2. Adrenaline is checked against the session total; other
		/// types return false.
		/// </summary>
		public static bool CanPayCost(AttackSpellCost costItem)
		{
			int freeAction = 0;
			int freeMove = 0;
			int freeMoveOrAction = 0;
			var currentPhase = GameEngine.Module<IGamePhasesModule>().CurrentPhase;
			if (currentPhase is Modules.GamePhases.HeroPhase)
			{
				var hp = (Modules.GamePhases.HeroPhase)currentPhase;
				freeAction = hp.GetActionTokenCount(Modules.GamePhases.ActionTokenType.Action);
				freeMove = hp.GetActionTokenCount(Modules.GamePhases.ActionTokenType.Move);
				freeMoveOrAction = hp.GetActionTokenCount(Modules.GamePhases.ActionTokenType.MoveOrAction);
			}
			switch (costItem.CostType)
			{
				case AttackSpellCost.ECostType.Adrenaline:
					return GameEngine.Module<IGameSessionModule>().GetAdrenalineInfo().adrenaline >= costItem.CostQuantity;
				case AttackSpellCost.ECostType.AttackAction:
					return freeAction >= costItem.CostQuantity || (freeMoveOrAction >= costItem.CostQuantity);

				case AttackSpellCost.ECostType.MoveAction:
					return freeMove >= costItem.CostQuantity || (freeMoveOrAction >= costItem.CostQuantity);
			}
			return false;
		}

		/// <summary>
		/// Runs each configured condition in list order with the same source and target list.
		/// </summary>
		public void ValidateTargets(IEntity source, List<IEntity> targets)
		{
			foreach (BaseBehaviourCondition condition in targetValidation)
			{
				condition.ValidateCondition(source, targets);
			}
		}

		#endregion
	}
}

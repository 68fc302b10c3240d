using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Actions;
using Modules.Behaviours.Conditions;
using Modules.Effect;
using UnityEngine;

namespace Modules.SpellCard
{
	/// <summary>
	/// A villain spell card, played from its Source the way an encounter card is: the targeting
	/// conditions pick the targets, then the base effects and the card's behaviours run together.
	/// </summary>
	public class BaseSpellCard : MonoBehaviour, ISpellCard
	{
		[SerializeField, IdFromDatabase(typeof(SpellCardId))] protected SpellCardId id;
		[SerializeField] protected bool allowCancel;
		[LocId, SerializeField] protected string spellName;
		[LocId, SerializeField] protected string spellDescription;
		[LocId, SerializeField] protected string spellEffect;

		[SerializeField] protected List<BaseEffect> baseEffects;
		[SerializeField] protected List<BaseBehaviourCondition> targetingConditions;
		[SerializeField] protected List<BaseBehaviour> spellEffects;

		public SpellCardId Id => id;
		public string SpellName => spellName;
		public string SpellDescription => spellDescription;
		public string SpellEffect => spellEffect;
		public bool AllowCancel => allowCancel;
		public IEntity Source { get; set; }

		/// <summary>
		/// Quits without any effect when no condition passed or nothing was targeted.
		/// </summary>
		public IEnumerator PlaySpell()
		{
			Debug.Log("## Spell card ## " + spellName);
			var targets = new List<IEntity>();
			var valid = false;
			// Every condition runs, since each may add to targets; one true result is enough.
			foreach (var condition in targetingConditions)
			{
				valid |= condition.ValidateCondition(Source, targets);
			}

			if (targets.Count == 0 || !valid)
			{
				yield break;
			}

			bool waitingForBaseEffect = true;
			GameEngine.CoroutineRunner.Invoke(PlayBaseEffect(Source, () => { waitingForBaseEffect = false; }));

			bool waitingForSpellEffects = true;
			GameEngine.CoroutineRunner.Invoke(PlaySpellEffect(Source, targets, () => { waitingForSpellEffects = false; }));

			while (waitingForBaseEffect || waitingForSpellEffects)
			{
				yield return null;
			}
		}

		protected IEnumerator PlayBaseEffect(IEntity source, Action onDone)
		{
			var baseEffectArgs = new BaseEffectArgs(source, GameEngine.Module<IBoardModule>().GetTileIdFromPosition(source.Position), 0, new DiceRoller.DiceRollResult());

			foreach (var effect in baseEffects)
			{
				yield return effect.PerformEffect(baseEffectArgs);
			}

			onDone();
		}

		protected IEnumerator PlaySpellEffect(IEntity source, List<IEntity> targets, Action onDone)
		{
			Action onInterrupt = () => { };

			foreach (var effect in spellEffects)
			{
				yield return effect.DoBehaviour(source, targets, onInterrupt);
			}

			onDone();
		}

		/// <summary>
		/// The spell of the first PerformAttackSpell behaviour, matched by exact type; null when
		/// there is none.
		/// </summary>
		public AttackSpellId GetAttackSpellId()
		{
			foreach (var behaviour in spellEffects)
			{
				if (behaviour.GetType() == typeof(PerformAttackSpell))
				{
					return ((PerformAttackSpell)behaviour).SpellId;
				}
			}

			return null;
		}

		/// <summary>
		/// The card is the loaded asset itself, so only the caster is let go here; the request
		/// releases the asset.
		/// </summary>
		public void Dispose()
		{
			Source = null;
		}
	}
}

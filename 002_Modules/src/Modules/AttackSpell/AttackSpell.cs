/*
 * Runs a configured attack spell: it rolls hit results for every target first, then plays base
 * effects, then plays miss, hit or crit effects for each roll, and finally tells the caster the
 * overall outcome. UseAttackSpell stores source, targets and square in fields that the effect
 * coroutines read, so it must run before them, and each coroutine it starts is tracked so
 * ForceStopAttackSpell can halt them. The class also estimates damage, healing and hit chance
 * without rolling. AttackSpellRequest loads a spell prefab from an asset bundle and exposes its
 * BaseAttackSpell component once loaded.
 */
using UnityEngine;
using System.Collections;
using Core.DataTypes;
using Core.Interface;
using System.Collections.Generic;
using static DiceRoller;
using Core.Enum;
using Modules.Character;

namespace Modules.AttackSpell
{
	public class AttackSpell : BaseAttackSpell
	{
        /// <summary>
        /// Holds the coroutines started during the current cast; cleared at the start of each cast
        /// and by ForceStopAttackSpell.
        /// </summary>
        private List<Coroutine> coroutines = new List<Coroutine>();

        #region public methods
        #region events
        /// <summary>
        /// Each subscriber may veto a roll: the first handler whose returned info has success set
        /// turns that roll into a miss. Handlers are called one at a time through the invocation
        /// list so each result can be checked.
        /// </summary>
        public static event System.Func<IEntity, IEntity, DetermineHitResultsInfo> OnDetermineHitResults;
        #endregion

        public override IEnumerator UseAttackSpell(IEntity source, List<IEntity> targets, SquareId squareId = null)
		{
            this.source = source;
            this.targets = targets;
            this.squareId = squareId;
            coroutines.Clear();

            #region event firing
            if (OnAttackSpellCast != null)
				OnAttackSpellCast(this);
			#endregion
            // Rolls are made once, before any effect plays, so the complete event and the result
            // phase see the same rolls.
            List<HitResults> hitResults = DetermineHitResults(source);

            // base effect application
            bool baseEffectDone = false;
            // The flag is set by the onDone callback, which can fire before the routine ends when
            // an effect raises OnStartResult, letting result effects begin while base effects
            // still play.
            Coroutine baseRoutine = GameEngine.CoroutineRunner.Invoke(ApplyBaseEffects(() => { baseEffectDone = true; }));
            coroutines.Add(baseRoutine);
            while (!baseEffectDone)
                yield return null;

            #region event firing
            if (OnAttackSpellComplete != null)
                OnAttackSpellComplete(this, hitResults);
            #endregion

            // Yielding the returned Coroutine waits until the whole result phase, with every
            // per-target round, has finished.
            Coroutine resultRoutine = GameEngine.CoroutineRunner.Invoke(OnStartResult(hitResults));
            coroutines.Add(resultRoutine);
            yield return resultRoutine;

            #region event firing
            source.NotifySpellUsed(this, GetHitResultMedian(hitResults));
            #endregion
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Plays base effects one after another against the first target, or null when there is
        /// none, with a fixed hit roll of 0 so roll-dependent effects take the hit path. onDone is
        /// subscribed to each effect's OnStartResult while it runs, so it may be called early and
        /// again at the end; the caller only sets a flag, so repeats change nothing.
        /// </summary>
        protected IEnumerator ApplyBaseEffects(System.Action onDone)
        {
            Effect.StartResultEvent onDoneEvent = new Effect.StartResultEvent(onDone);
            foreach (Effect.BaseEffect be in BaseEffects)
            {
                be.OnStartResult += onDoneEvent;
                yield return be.PerformEffect(new Effect.BaseEffectArgs(source,
                    targets.Count > 0 ? targets[0] : null,
                    source.GetDamageModifier(PowerType),
                    new DiceRollResult(0, EHitResult.Hit),
                    squareId));
                be.OnStartResult -= onDoneEvent;
            }

            onDone();
        }

        /// <summary>
        /// Runs logicOccurences rounds; in round i each target's i-th roll starts its own
        /// coroutine, all in parallel, and the next round waits until the counter is back to zero.
        /// For example 2 targets and 3 occurrences give 3 rounds of 2 concurrent routines.
        /// hr.Results[i] relies on DetermineHitResults having added logicOccurences rolls per
        /// target.
        /// </summary>
        protected virtual IEnumerator OnStartResult(List<HitResults> hitResults)
        {
            for (int i = 0; i < logicOccurences; i++)
            {
                int waitingCount = 0;
                Effect.WaitForAnimationEvent.waitFor = hitResults.Count;
                foreach (HitResults hr in hitResults)
                {
                    DiceRollResult diceRoll = hr.Results[i];
                    ++waitingCount;
                    Coroutine c = GameEngine.CoroutineRunner.Invoke(ApplyResultEffects(hr.Target, GetEffectList(diceRoll.hitResult), diceRoll, () => { waitingCount--; }));
                    coroutines.Add(c);
                }
                // Wait for the result effect to complete
                while (waitingCount > 0)
                    yield return null;
            }
        }

        /// <summary>
        /// Maps a roll outcome to its configured effect list; any other value returns null.
        /// </summary>
        protected System.Collections.ObjectModel.ReadOnlyCollection<Effect.BaseEffect> GetEffectList(EHitResult result)
        {
            switch (result)
            {
                case EHitResult.Miss:
                    return MissEffects;
                case EHitResult.Hit:
                    return HitEffects;
                case EHitResult.CriticalHit:
                    return CritEffects;
            }
            return null;
        }

        private bool StopEffectRoutine(IEntity source, IEntity target)
        {
            return (source != null && source.IsDead()) || (target != null && target.IsDead());
        }

        /// <summary>
        /// Plays the given effects in order against one target with that target's roll, then calls
        /// onDone so OnStartResult can decrement its counter.
        /// </summary>
        protected virtual IEnumerator ApplyResultEffects(IEntity target, System.Collections.ObjectModel.ReadOnlyCollection<Effect.BaseEffect> effects, DiceRollResult hitResult, System.Action onDone)
		{
            foreach (Effect.BaseEffect be in effects)
            {
                yield return be.PerformEffect(
                    new Effect.BaseEffectArgs(source, target, source.GetDamageModifier(PowerType), hitResult, squareId));
            }
            onDone();
		}

		/// <summary>
		/// Builds one HitResults per target holding logicOccurences rolls. With AutoHit, armor
		/// class and bonus stay 0, handlers are skipped and every roll is a hit carrying that 0
		/// bonus. Otherwise the bonus is the spell's modified bonus scaled by the caster's
		/// AttackMultiplier percent, e.g. 6 at 150 gives 9, plus any special bonus against that
		/// target. When canMiss is false, misses, vetoed ones included, are promoted to hits.
		/// </summary>
		protected List<HitResults> DetermineHitResults(IEntity source, bool canMiss = true)
		{
			List<HitResults> hitsList = new List<HitResults>();
			foreach (IEntity target in targets)
			{
				HitResults res = new HitResults { Target = target };
                
                int ac = 0;
                int attackBonus = 0;
                if (!AutoHit)
                {
                    ac = target.GetStat(EStat.ArmorClass);
                    attackBonus = Mathf.RoundToInt(GetModifiedAttackBonus(source) * (source.GetStat(EStat.AttackMultiplier) / 100f));
                    attackBonus += source.GetSpecialAttackBonus(target);
                }

                for (int i = 0; i < logicOccurences; i++)
				{
                    DetermineHitResultsInfo info = null;
                    DiceRollResult result = null;
                    // We check if we can do a miss
                    if (OnDetermineHitResults != null && !AutoHit)
					{
                        foreach (var method in OnDetermineHitResults.GetInvocationList())
						{
                            info = (DetermineHitResultsInfo)method.DynamicInvoke(source, target);
                            if (info.success)
							{
                                result = new DiceRollResult(0, EHitResult.Miss);
                                break;
                            }
						}
					}
                    if (info == null || !info.success)
					{
                        result = AutoHit ? new DiceRollResult(attackBonus, EHitResult.Hit) : source.Dice.GetAttackDieRollResult(
                            ac, attackBonus,
                            minCritValue, 0);
                    }
                    // Heroes report the raw die value of each roll to the achievement module.
                    if (source is BaseHero) GameEngine.Module<IAchievementModule>().CheckDiceRollAchievement(result.baseRollValue);
                    if (!canMiss && result.hitResult == EHitResult.Miss)
                        result.hitResult = EHitResult.Hit;
                    res.AddResult(result);
				}
				hitsList.Add(res);
			}
			return hitsList;
		}

        /// <summary>
        /// Spell's configured attack bonus plus the caster's attack modifier for this power type;
        /// callers scale the sum afterwards.
        /// </summary>
        public int GetModifiedAttackBonus(IEntity source)
        {
            int damageModifier = source.GetAttackModifier(PowerType);
            return attackBonus + damageModifier;
        }

        /// <summary>
        /// Estimates damage without rolling: base effects always count, plus the list matching
        /// hitType; only ApplyDamage and DoEffectDependingOnDiceRoll effects contribute.
        /// </summary>
        public int GetModifiedDamage(IEntity source, EHitResult hitType)
        {
            int damageModifier = source.GetDamageModifier(PowerType);

            int damage = GetDamageFromEffects(source, damageModifier, BaseEffects);
            switch (hitType)
            {
                case EHitResult.Hit:
                    return damage + GetDamageFromEffects(source, damageModifier, HitEffects);
                case EHitResult.CriticalHit:
                    return damage + GetDamageFromEffects(source, damageModifier, CritEffects);
                case EHitResult.Miss:
                    return damage + GetDamageFromEffects(source, damageModifier, MissEffects);
            }
            return damage;
        }

        private int GetDamageFromEffects(IEntity source, int damageModifier, System.Collections.ObjectModel.ReadOnlyCollection<Effect.BaseEffect> effects)
        {
            int totalDamage = 0;
            foreach (var effect in    effects)
            {
                if (effect is Effect.ApplyDamage)
                {
                    totalDamage += ((Effect.ApplyDamage)effect).GetModifiedDamage(source, damageModifier);
                }
                else if (effect is Effect.DoEffectDependingOnDiceRoll)
                {
                    totalDamage += ((Effect.DoEffectDependingOnDiceRoll)effect).GetModifiedDamage(source, damageModifier);
                }
            }
            return totalDamage;
        }

        /// <summary>
        /// Same pattern for healing; the caster's damage modifier serves as the heal modifier, and
        /// only ApplyHealing and DoEffectDependingOnDiceRoll effects contribute.
        /// </summary>
        public int GetHealFromEffects(IEntity source, EHitResult hitType)
        {
            int healModifier = source.GetDamageModifier(PowerType);

            int heal = GetHealFromEffects(healModifier, BaseEffects);
            switch (hitType)
            {
                case EHitResult.Hit:
                    return heal + GetHealFromEffects(healModifier, HitEffects);
                case EHitResult.CriticalHit:
                    return heal + GetHealFromEffects(healModifier, CritEffects);
                case EHitResult.Miss:
                    return heal + GetHealFromEffects(healModifier, MissEffects);
            }
            return heal;
        }

        private int GetHealFromEffects(int healModifier, System.Collections.ObjectModel.ReadOnlyCollection<Effect.BaseEffect> effects)
        {
            int totalHeal = 0;
             foreach(var effect in effects)
            {
                if(effect is Effect.ApplyHealing)
                {
                    totalHeal += ((Effect.ApplyHealing)effect).GetModifiedHealing(healModifier);
                }
                else if(effect is Effect.DoEffectDependingOnDiceRoll)
                {
                    totalHeal += ((Effect.DoEffectDependingOnDiceRoll)effect).GetModifiedHealing(healModifier);
                }
            }
            return totalHeal;
        }

        /// <summary>
        /// Returns Hit when autoHit is set or any single roll on any target is not a miss, crits
        /// included, and Miss otherwise, also when there are no results.
        /// </summary>
        protected EHitResult GetHitResultMedian(List<HitResults> results)
        {
            if (autoHit)
                return EHitResult.Hit;
            foreach (var hr in results)
            {
                foreach (var roll in hr.Results)
                {
                    if (roll.hitResult != EHitResult.Miss)
                        return EHitResult.Hit;
                }
            }
            return EHitResult.Miss;
        }

        /// <summary>
        /// Stops only coroutines started inside UseAttackSpell; the enumerator returned by
        /// UseAttackSpell itself is not in the list. Null entries are skipped.
        /// </summary>
        public void ForceStopAttackSpell()
        {
            foreach (var c in coroutines)
            {
                if (c != null)
                    GameEngine.CoroutineStopper.Invoke(c);
            }
            coroutines.Clear();
        }

        /// <summary>
        /// Percentage estimate from 0 to 100. The needed roll is armor class minus the scaled
        /// bonus, divided by the die's roll span; e.g. armor class 15, bonus 5 and a span of 20
        /// give 1 - 10/20 = 0.5, so 50. Clamp01 makes a bonus at or above the armor class read 100,
        /// and the cast truncates. Crit threshold and OnDetermineHitResults vetoes are not
        /// considered.
        /// </summary>
        public int GetHitChance(IEntity source, IEntity target)
        {
            if (autoHit)
                return 100;
            int ac = target.GetStat(EStat.ArmorClass);
            int attackBonus = Mathf.RoundToInt(GetModifiedAttackBonus(source) * (source.GetStat(EStat.AttackMultiplier) / 100f));
            attackBonus += source.GetSpecialAttackBonus(target);

            int maxRollZone = DiceRoller.MaxRoll - 1 - DiceRoller.MinRoll;
            int hitValueRequired = ac - attackBonus;
            float value = 1f - (hitValueRequired / (float)maxRollZone);
            value = Mathf.Clamp01(value);
            return (int)(value * 100f);
        }
		#endregion
        /// <summary>
        /// Returned by OnDetermineHitResults handlers; only success is read, and true forces a
        /// miss.
        /// </summary>
        public class DetermineHitResultsInfo
        {
            public bool success;
            public EHitResult hitResult;
        }
	} 
	#region data class AttackSpellCost
	[System.Serializable]
	public class AttackSpellCost
	{
		public enum ECostType
		{
			AttackAction,
			MoveAction,
			Adrenaline
		}
		[SerializeField] private ECostType costType;
		[SerializeField] private int costQuantity;

		public ECostType CostType { get { return costType; } }
		public int CostQuantity { get { return costQuantity; } }
	}
	#endregion

	#region codeGenerated
	/// <summary>
	/// Enumerator for loading a spell prefab: step it, or yield it from a coroutine, until Complete
	/// is true.
	/// </summary>
	public class AttackSpellRequest : Core.Interface.IAttackSpellRequest, System.Collections.IEnumerator
	{
		public IBaseAttackSpell attackSpell { get; private set; }
		public bool Complete { get; private set; }
		private Torrotor.Framework.AssetBundle.IAssetRequest<GameObject> request;
		private Torrotor.Framework.AssetBundle.AssetPath path;

		public AttackSpellRequest(Torrotor.Framework.AssetBundle.AssetPath path)
		{
			this.path = path;
		}

		public object Current { get { return null; } }
		/// <summary>
		/// The asset request is created on the first step; later steps forward to it, and once it
		/// reports done the BaseAttackSpell component is read from the loaded GameObject and
		/// further steps return false.
		/// </summary>
		public bool MoveNext()
		{
			if (Complete)
				return false;
			if (request == null)
			{
				request = GameEngine.AssetBundleModule.GetAsset<GameObject>(path);
			}
			if (request.MoveNext())
				return true;
			attackSpell = request.Asset.GetComponent<BaseAttackSpell>();
			Complete = true;
			return false;
		}

		public void Reset() { }

		public void Dispose()
		{
			request.Unload();
		}
	}
	#endregion
}

/*
 * Implements a board trap that springs on an enemy entering its square. Entering returns a
 * coroutine factory, and running it gives the entrant a dodge roll against dodgeDifficulty. On a
 * failed dodge the trap disarms itself and raises OnTrapTrigger; base effects and behaviour
 * effects then run in parallel only if the entrant is alone on the square. Through IInteractable,
 * entities on or next to the square can try a disarm roll: success calls DisarmTrap and failure
 * springs the trap on them with that roll. When the trap is revealed, a HUD widget anchored to it
 * shows summed attack-spell damage, and the widget is removed on trigger, disarm or dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using static DiceRoller;
using I2.Loc;
using Modules.Actions;
using Modules.AttackSpell;
using Modules.Behaviours.Conditions;
using Modules.Board;
using Modules.Character;
using Modules.Effect;
using Modules.Entity;
using Modules.Sound;
using UnityEngine;

namespace Modules.Traps
{
    /// <summary>
    /// Board trap that fires on an enemy entering its square; while armed and when disarming is
    /// allowed it also offers a disarm action to entities on or next to its square.
    /// </summary>
    public class TrapEntity : BaseEntity, IInteractable
    {
        /// <summary>
        /// Static hooks shared by every trap instance; they start as empty lambdas, so they can be
        /// invoked without a null check.
        /// </summary>
        public static Action<IEntity, DiceRollResult> OnTrapDisarm = (a,b)=>{};
        public static Action<IEntity, TrapEntity, int, DiceRollResult> OnTrapTrigger = (a,b,c,d)=>{};
        public static Action<IEntity> OnTrapDodge = (a)=>{};


        [SerializeField] [IdFromDatabase(typeof(TrapId))] 
        private TrapId trapDataId;

        [Header("Trap config")]
        [SerializeField] private bool allowDisarm = false;
        
        // Those strings are not used in the game. They are only used in ManageTrapWindow UI and editor
        
        [LocId] [SerializeField] private string trapName;
        [LocId] [SerializeField] private string trapDescription;
        [LocId] [SerializeField] private string trapTargets;
        [LocId] [SerializeField] private string trapSpecialEffects;
        
        [SerializeField] [IdFromDatabase(typeof(SoundId))] protected SoundId triggerSfxId;
        [SerializeField] [IdFromDatabase(typeof(SoundId))] protected SoundId disarmSfxId;
        [SerializeField] [IdFromDatabase(typeof(GenericId))] protected GenericId triggerVfxId;
        [SerializeField] protected AssetPath trapInfoPrefab;

        /// <summary>
        /// disarmDifficulty is the target of the attack-die roll in ApplyInteraction. For
        /// dodgeDifficulty, a die roll of 7 plus a TrapDodgeBonus of 3 gives 10, which meets the
        /// default and dodges.
        /// </summary>
        [SerializeField] protected int disarmDifficulty = 10;
        [SerializeField] protected int dodgeDifficulty = 10;
        
        /// <summary>
        /// targetingConditions fill the target list for trapEffects, and baseEffects run with the
        /// trap itself as source. OnTrapTrigger reports the count of both effect lists combined.
        /// </summary>
        [SerializeField] protected List<BaseEffect> baseEffects;
        [SerializeField] protected List<BaseBehaviourCondition> targetingConditions;
        [SerializeField] protected List<BaseBehaviour> trapEffects;

        /// <summary>
        /// Assigned in AddVisual and null before it, so the square enter/leave handlers and ArmTrap
        /// need AddVisual to have completed.
        /// </summary>
        protected TrapVisualToggler visualToggler;
        protected bool armed = true;
        /// <summary>
        /// Set only when a dodge fails, so it holds the last entity that actually sprang the trap.
        /// </summary>
        protected IEntity trigerrer;
        /// <summary>
        /// Non-null exactly while the info widget asset is held; RemoveTrapInfo uses it as its
        /// flag.
        /// </summary>
        private IAssetRequest<GameObject> trapInfoRequest;
        private AnchoredUiItem trapInfoUi;

        public IEntity Trigerrer
        {
            get { return trigerrer; }
        }

        public bool Armed
        {
            get { return armed; }
        }

        public string TrapName => trapName;
        public string TrapDescription => trapDescription;
        public string TrapTargets => trapTargets;
        public string TrapSpecialEffects => trapSpecialEffects;

        /// <summary>
        /// The stats system is fetched and initialised here because GetStat and GetStatInfo forward
        /// to it; the trap is also registered with the phases module for destruction.
        /// </summary>
        protected override void Awake()
        {
            stats = GetComponent<AlbeTiaStats.IStatsSystem>();
            stats.Init();
            
            ApplyModifiersFromDifficulty();

            GameEngine.Module<IGamePhasesModule>().RegisterEntityForDestruction(this);
        }
        
        public override IEnumerator AddVisual()
        {
            yield return base.AddVisual();
            visualToggler = GetComponentInChildren<TrapVisualToggler>();
        }

        /// <summary>
        /// The pyramid renderer is hidden only for square-occupying entities. The armed flag is
        /// read now to decide whether to hand back a factory (null when disarmed), and it is
        /// checked again when the factory runs, since the trap may have been sprung in between.
        /// </summary>
        public override Func<IEnumerator> EntityEnteredMySquare(IEntity entity)
        {
            if (Armed && entity.OccupySquare)
            {
                visualToggler.ToggleRenderer(false);
            }
            return armed ? () => EntityEnteredMySquare_internal(entity) : null;
        }

        /// <summary>
        /// Only square-occupying entities are counted, so zero or one such entity counts as alone;
        /// for example, a hero sharing the square with a non-occupying entity is still alone.
        /// </summary>
        protected bool IsEntityAloneOnSquare()
        {
            var boardModule = GameEngine.Module<IBoardModule>();
            SquareId squareId = boardModule.GetSquareIdFromPosition(Position);
            var entityOnSquare = boardModule.GetEntityOnSquare(squareId);
            var ocuppyingSquareCount = entityOnSquare.Count(entity => entity.OccupySquare);
            return ocuppyingSquareCount < 2;
        }
        
        public override Func<IEnumerator> EntityLeftMySquare(IEntity entity)
        {
            if (Armed && entity.OccupySquare)
            {
                visualToggler.ToggleRenderer(true);
            }
            
            return null;
        }

        /// <summary>
        /// Only entities the phases module reports as enemies of the trap set it off; any other
        /// side passes through harmlessly.
        /// </summary>
        protected virtual IEnumerator EntityEnteredMySquare_internal(IEntity entity)
        {
            if (!armed || GameEngine.Module<IGamePhasesModule>().GetAlignement(this, entity) != EEntitySide.Enemy) yield break;
            
            yield return TriggerTrap(entity);
        }

        /// <summary>
        /// Both parameters default to null when the disarm has no roll behind it. The widget is
        /// removed and the visual hidden before OnTrapDisarm fires, so listeners already see the
        /// trap as unarmed.
        /// </summary>
        public virtual void DisarmTrap(IEntity source = null, DiceRollResult diceResult = null)
        {
            ShowFloatingText(ScriptLocalization.Get("InGame/HUD/Combat/Disarmed_ID"), FloatingTextItem.FloatingTextType.Disarm);
            if (disarmSfxId.IsValid)
                GameEngine.Module<ISoundModule>().PlaySound(Transform, disarmSfxId);

            RemoveTrapInfo();

            armed = false;
            visual.SetActive(false);
            
            OnTrapDisarm(source, diceResult);
        }

        /// <summary>
        /// Restores both the renderer and the visual object; the info widget comes back only
        /// through a later OnReveal.
        /// </summary>
        public virtual void ArmTrap()
        {
            armed = true;
            visualToggler.ToggleRenderer(true);
            visual.SetActive(true);
        }

        /// <summary>
        /// A successful dodge returns early, which leaves the trap armed and fires only
        /// OnTrapDodge. On a failure, armed is cleared before any effect runs, so an entity
        /// entering during the effects finds the trap spent.
        /// </summary>
        protected virtual IEnumerator TriggerTrap(IEntity triggerEntity, DiceRollResult diceResult = null)
        {
            if (IsDodgeSuccessfull(triggerEntity))
            {
                triggerEntity.ShowFloatingText(ScriptLocalization.Get("InGame/HUD/Combat/DodgeTrap_ID"), FloatingTextItem.FloatingTextType.Dodge);
                OnTrapDodge(triggerEntity);
                    
                if (triggerEntity is IBaseHero hero)
                {
                    hero.PlayTrapDodgeVfx();
                }
                
                yield break;
            }
            
            triggerEntity.ShowFloatingText(ScriptLocalization.Get("InGame/HUD/Combat/Triggered_ID"), FloatingTextItem.FloatingTextType.Trigger);
                
            if (triggerSfxId.IsValid)
                GameEngine.Module<ISoundModule>().PlaySound(Transform, triggerSfxId);
            if (triggerVfxId.IsValid)
                GameEngine.Module<IVfxModule>().SpawnVfx(Transform, triggerVfxId);

            trigerrer = triggerEntity;
            
            visual.SetActive(false);
            armed = false;

            RemoveTrapInfo();

            bool entityAloneOnSquare = IsEntityAloneOnSquare();

            // If the entrant shares the square, the trap is still spent but reports 0 effects and
            // no dice result, and nothing runs. With 2 base effects and 1 trap effect and the
            // entrant alone, it reports 3 and plays the logic.
            OnTrapTrigger(triggerEntity, this, entityAloneOnSquare ? baseEffects.Count + trapEffects.Count : 0, entityAloneOnSquare ? diceResult : null);

            if (entityAloneOnSquare)
                yield return PlayTrapLogic(triggerEntity);
        }
        
        /// <summary>
        /// Each condition appends to the shared list, and the triggering entity is added once if no
        /// condition included it. Both effect chains start together on the coroutine runner, and
        /// the loop yields each frame until both done callbacks have fired.
        /// </summary>
        protected virtual IEnumerator PlayTrapLogic(IEntity triggerEntity)
        {
            List<IEntity> targets = new List<IEntity>();
            foreach (BaseBehaviourCondition condition in targetingConditions)
            {
                condition.ValidateCondition(this, targets);
            }

            if (!targets.Contains(triggerEntity))
            {
                targets.Add(triggerEntity);
            }

            bool waitingForBaseEffect = true;
            GameEngine.CoroutineRunner.Invoke(PlayBaseEffect(this, () => {waitingForBaseEffect = false;}));
            
            bool waitingForEncounterEffects = true;
            GameEngine.CoroutineRunner.Invoke(PlayTrapEffect(this, targets, () => {waitingForEncounterEffects = false;}));
            
            while (waitingForBaseEffect || waitingForEncounterEffects)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Effects run one after another with the same args, built from the source's tile, a zero
        /// value and a fresh DiceRollResult; onDone fires after the last one.
        /// </summary>
        protected IEnumerator PlayBaseEffect(IEntity source, Action onDone)
        {
            var args = new BaseEffectArgs(source, GameEngine.Module<IBoardModule>().GetTileIdFromPosition(source.Position), 0, new DiceRollResult());
            foreach (var effect in baseEffects)
            {
                yield return effect.PerformEffect(args);
            }
            onDone();
        }

        /// <summary>
        /// Behaviours run in list order, each receiving the same source and target list, and onDone
        /// fires once all have finished.
        /// </summary>
        protected IEnumerator PlayTrapEffect(IEntity source, List<IEntity> targets, Action onDone)
        {
            bool interrupt = false;
            Action onInterrupt = () => { interrupt = true; };

            foreach (var effect in trapEffects)
            {
                yield return effect.DoBehaviour(source, targets, onInterrupt);
            }
            onDone();
        }

        /// <summary>
        /// Adds the entity's TrapDodgeBonus stat to its die roll; reaching dodgeDifficulty exactly
        /// counts as a dodge.
        /// </summary>
        protected bool IsDodgeSuccessfull(IEntity source)
        {
            int modifier = source.GetStat(EStat.TrapDodgeBonus);
            int roll = source.Dice.Roll(false);
            roll += modifier;
            return roll >= dodgeDifficulty;
        }

        /// <summary>
        /// Returns an empty list unless disarming is allowed, the trap is armed and the source is
        /// in range; otherwise it holds the single disarm action.
        /// </summary>
        public List<InteractableAction> GetAvailableActions(IEntity source)
        {
            List<InteractableAction> actions = new List<InteractableAction>();
            
            if (allowDisarm && IsSourceInRange(source) && armed)
            {
                actions.Add(new InteractableAction("Loc Disarm", EInteractableActionType.DISARM_TRAP));
            }

            return actions;
        }

        /// <summary>
        /// Same square returns at once; otherwise the board's range query finds squares one square
        /// away from the trap, and the source must be among them.
        /// </summary>
        private bool IsSourceInRange(IEntity source)
        {
            var boardModule = GameEngine.Module<IBoardModule>();
            var trapSquareId = boardModule.GetSquareIdFromEntity(this);
            var sourceSquareId = boardModule.GetSquareIdFromEntity(source);

            if (sourceSquareId == trapSquareId)
                return true;

            var tileRange = new PathfindingRange(1, EDistanceUnit.Square); 
            var validDestinations = boardModule.GetSquaresInRange(this, trapSquareId, false, tileRange);
            return validDestinations.Contains(sourceSquareId);
        }

        /// <summary>
        /// Other action types, or a trap that is no longer armed, end the coroutine without effect.
        /// The disarm is rolled as an attack die against disarmDifficulty with the DisarmBonus
        /// stat. Hit disarms; any other result springs the trap on the interacting entity with that
        /// roll, and that entity can still dodge.
        /// </summary>
        public virtual IEnumerator ApplyInteraction(InteractableAction action, IEntity source)
        {
            if (action.Type != EInteractableActionType.DISARM_TRAP || !armed)
                yield break;
            
            int disarmBonus = source.GetStat(EStat.DisarmBonus);

            DiceRollResult result = source.Dice.GetAttackDieRollResult(disarmDifficulty, disarmBonus, int.MaxValue ,0);

            if (source is BaseHero hero)
            {
                //Achievements
                GameEngine.Module<IAchievementModule>().CheckDiceRollAchievement(result.baseRollValue);
            }

            if (result.hitResult == EHitResult.Hit)
            {
                DisarmTrap(source, result);
            }
            else
            {
                yield return TriggerTrap(source, result);
            }
        }

        /// <summary>
        /// No widget is created if the trap is disarmed or the HUD screen is not found. The prefab
        /// is loaded, instantiated and anchored to the trap's transform, and then filled in.
        /// </summary>
        public IEnumerator OnReveal()
        {
            if (!armed)
                yield break;

            HudScreen hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
            if(hudScreen != null)
            {
                trapInfoRequest = GameEngine.AssetBundleModule.GetAsset<GameObject>(trapInfoPrefab);
                yield return trapInfoRequest;
                GameObject go = GameObject.Instantiate(trapInfoRequest.Asset);
                trapInfoUi = hudScreen.AnchoredUi.AddAnchoredUiItem(go.GetComponent<RectTransform>(), transform, false);
                yield return InitTrapInfo(go.GetComponent<TrapInformation>());
            }
        }

        protected virtual IEnumerator InitTrapInfo(TrapInformation info)
        {
            int damage = 0;
            yield return ComputeTrapDamage((d) => damage = d);
            info.Init(damage);
        }

        /// <summary>
        /// Each PerformAttackSpell behaviour loads its spell, adds its modified damage on a Hit,
        /// and disposes the request; other behaviours add nothing. For example, spells dealing 4
        /// and 6 give 10.
        /// </summary>
        IEnumerator ComputeTrapDamage(Action<int> setDamage)
        {
            var dbModule = GameEngine.Module<IDatabasesHolder>();
            int damage = 0;
            foreach (BaseBehaviour effect in trapEffects)
            {
                if (effect is PerformAttackSpell attackSpellEffect)
                {
                    AttackSpellId spellId = attackSpellEffect.SpellId;
                    IAttackSpellRequest attackSpellRequest = dbModule.GetAttackSpellRequest(spellId);
                    yield return attackSpellRequest;
                    
                    damage += (attackSpellRequest.attackSpell as Modules.AttackSpell.AttackSpell).GetModifiedDamage(this, EHitResult.Hit);
                    attackSpellRequest.Dispose();
                }
            }
            setDamage(damage);
        }

        /// <summary>
        /// Does nothing when no widget was loaded. The anchored item is removed only if the HUD
        /// still exists, but the asset is always unloaded and the request cleared, so repeated
        /// calls are harmless.
        /// </summary>
        protected void RemoveTrapInfo()
        {
            if (trapInfoRequest != null)
            {
                HudScreen hud = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
                if (hud != null)
                {
                    hud.AnchoredUi.RemoveAnchoredUiItem(trapInfoUi);
                }
                trapInfoRequest.Unload();
                trapInfoRequest = null;
            }
        }
        
        /// <summary>
        /// Both stat lookups forward to the stats system initialised in Awake.
        /// </summary>
        public override int GetStat(EStat id) { return stats.GetStatValue(id); }
        public override AlbeTiaStats.StatInfo GetStatInfo(EStat statType) { return stats.GetStatInfo(statType); }
        
        /// <summary>
        /// Returns the spell of the first PerformAttackSpell behaviour in list order, or Invalid if
        /// there is none.
        /// </summary>
        public AttackSpellId GetTrapAttackSpell()
        {
            foreach (BaseBehaviour behaviour in trapEffects)
            {
                if(behaviour is PerformAttackSpell)
                    return ((PerformAttackSpell)behaviour).SpellId;
            }

            return AttackSpellId.Invalid;
        }
        
        /// <summary>
        /// A trap still armed at death is disarmed with the killer as source, so OnTrapDisarm
        /// listeners are notified.
        /// </summary>
        public override void Die(IEntity source)
        {
            base.Die(source);

            if (armed)
                DisarmTrap(source);
        }

        /// <summary>
        /// The HUD widget and its asset are released before the base disposal runs.
        /// </summary>
        public override void Dispose()
        {
            RemoveTrapInfo();
            base.Dispose();
        }
    }
}

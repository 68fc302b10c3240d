/*
 * A board trap that stays activated once an enemy triggers it while standing alone on its square.
 * Activation hides the normal visual, shows an optional active visual and runs the activation
 * effects on the targets the activation conditions pick. At each pre-villain phase it replays its
 * trap logic if the hero that triggered it is the current hero. Disarming while activated starts
 * the deactivation effects; this happens after a successful disarm roll, after the first replay
 * when deactivateAfterFirstEffect is set, or on Dispose. A triggerer that is not alone only unarms
 * the trap, and a failed disarm on an unactivated trap triggers it on the disarmer.
 */
using Torrotor.Framework.AssetBundle;
using Core.Enum;
using Core.Interface;
using static DiceRoller;
using I2.Loc;
using Modules.Actions;
using Modules.Behaviours.Conditions;
using Modules.Board;
using Modules.Character;
using Modules.Screen;
using Modules.Sound;
using Modules.Vfx;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Traps {
    public class ComplexTrapEntity : TrapEntity {
        /// <summary>
        /// Starts with an empty handler and is raised only when a disarm roll misses on an already
        /// activated trap.
        /// </summary>
        public static Action<IEntity, TrapEntity, DiceRollResult> OnTrapFailDisarm = ( a, b, c ) => { };

        [SerializeField]
        private AssetPath activeVisualAsset;

        /// <summary>
        /// When set, the trap disarms itself right after its first pre-villain phase replay.
        /// </summary>
        [SerializeField]
        private bool deactivateAfterFirstEffect;

        [Header( "On Activation effects" )]
        [SerializeField]
        protected List<BaseBehaviourCondition> onActivationTargetingConditions;

        [SerializeField]
        protected List<BaseBehaviour> onActivationTrapEffects;

        [Header( "On Deactivation effects" )]
        [SerializeField]
        protected List<BaseBehaviourCondition> onDeactivationTargetingConditions;

        [SerializeField]
        protected List<BaseBehaviour> onDeactivationTrapEffects;


        /// <summary>
        /// True from a successful trigger by a lone entity until the next disarm or arm; it gates
        /// the phase replays, the tooltip and the deactivation effects.
        /// </summary>
        protected bool activated;
        protected IGamePhasesModule gamePhasesModule;

        //Active visual asset specific
        protected GameObject activeVisual;

        /// <summary>
        /// Kept so RemoveVisual can unload the asset that backs activeVisual.
        /// </summary>
        protected IAssetRequest<GameObject> activeVisualAssetRequestReference;
        private bool toolTipDisplayed;

        protected override void Awake() {
            base.Awake();

            this.gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
            // Unsubscribed again in Dispose.
            this.gamePhasesModule.OnPreVilainPhase += OnPreVilainPhase;
        }

        public override IEnumerator AddVisual() {
            yield return base.AddVisual();
            yield return AddActiveVisual();
        }

        public IEnumerator AddActiveVisual() {
            // Skipped when no path is set or it names no asset bundle; activeVisual then stays
            // null, which the visibility toggles allow for.
            if(activeVisualAsset != null && !string.IsNullOrEmpty( activeVisualAsset.AssetBundle )) {
                IAssetRequest<GameObject> request = GameEngine.AssetBundleModule.GetAsset<GameObject>( activeVisualAsset );
                yield return request;

                // The entity may have been disposed while the asset loaded; the request is then
                // unloaded and nothing is created.
                if(IsDisposed) {
                    request.Unload();
                    request = null;
                    yield break;
                }

                activeVisual = Instantiate( request.Asset );
                activeVisual.transform.SetParent( transform );
                activeVisual.transform.localPosition = Vector3.zero;
                // Created hidden and at the trap's local origin; TriggerTrap shows it only when
                // the trap activates.
                activeVisual.SetActive( false );

                activeVisualAssetRequestReference = request;
            }
        }

        public override void RemoveVisual() {
            base.RemoveVisual();

            if(activeVisualAsset != null && activeVisualAssetRequestReference != null) {
                Destroy( activeVisual );
                activeVisualAssetRequestReference.Unload();

                // Clearing the path means a later AddActiveVisual loads nothing.
                activeVisualAsset = null;
                activeVisualAssetRequestReference = null;
            }
        }

        private IEnumerator OnPreVilainPhase() {
            // Runs only while activated, and only in the phase of the entity recorded as
            // trigerrer; it is compared by reference with the current hero.
            if(!activated || !ReferenceEquals( trigerrer, gamePhasesModule.CurrentHero )) {
                yield break;
            }

            yield return PlayTrapLogic( trigerrer );

            if(deactivateAfterFirstEffect) {
                DisarmTrap();
            }
        }

        public override Func<IEnumerator> EntityEnteredMySquare( IEntity entity ) {
            if(Armed && !activated) {
                if(entity.OccupySquare) {
                    // The renderer is hidden as soon as an occupying entity enters an armed,
                    // unactivated trap, before the returned coroutine decides whether it actually
                    // triggers.
                    visualToggler.ToggleRenderer( false );
                }
            }

            // Returns null when the trap is unarmed or already activated, so no coroutine is
            // queued.
            return armed && !activated ? () => EntityEnteredMySquare_internal( entity ) : ( Func<IEnumerator> ) null;
        }

        protected override IEnumerator EntityEnteredMySquare_internal( IEntity entity ) {
            // Only entities whose alignment against this trap is Enemy can trigger it; the state
            // is checked again because it may have changed since the coroutine was queued.
            if(activated || !armed || GameEngine.Module<IGamePhasesModule>().GetAlignement( this, entity ) != EEntitySide.Enemy) {
                yield break;
            }

            yield return TriggerTrap( entity );
        }

        public override void DisarmTrap( IEntity source = null, DiceRollResult diceResult = null ) {
            // Deactivation effects start on this object before base disarm runs, targeting what
            // the deactivation conditions pick.
            if(activated) {
                // The coroutine is not awaited, so DisarmTrap returns and resets the visuals while
                // the deactivation effects are still running.
                StartCoroutine( PlayEffectLogic(
                                    onDeactivationTargetingConditions,
                                    onDeactivationTrapEffects ) );
            }

            base.DisarmTrap( source, diceResult );

            activated = false;
            visual.SetActive( false );
            // Skipped when no active visual was loaded, as activeVisual is then null.
            if(activeVisual != null) {
                activeVisual.SetActive( false );
            }
        }

        public override void ArmTrap() {
            base.ArmTrap();

            activated = false;
            visual.SetActive( true );
            if(activeVisual != null) {
                activeVisual.SetActive( false );
            }
        }

        protected override IEnumerator TriggerTrap( IEntity triggerEntity, DiceRollResult diceResult = null ) {
            // A successful dodge leaves the trap armed and untouched, showing only the dodge
            // feedback.
            if(IsDodgeSuccessfull( triggerEntity )) {
                triggerEntity.ShowFloatingText( ScriptLocalization.Get( "InGame/HUD/Combat/DodgeTrap_ID" ), FloatingTextItem.FloatingTextType.Dodge );
                if(triggerEntity is IBaseHero) {
                    (( IBaseHero ) triggerEntity).PlayTrapDodgeVfx();
                }

                yield break;
            }

            triggerEntity.ShowFloatingText( ScriptLocalization.Get( "InGame/HUD/Combat/Triggered_ID" ), FloatingTextItem.FloatingTextType.Trigger );

            if(triggerSfxId.IsValid) {
                GameEngine.Module<ISoundModule>().PlaySound( Transform, triggerSfxId );
            }

            if(triggerVfxId.IsValid) {
                GameEngine.Module<IVfxModule>().SpawnVfx( Transform, triggerVfxId );
            }

            trigerrer = triggerEntity;
            RemoveTrapInfo();
            // The result decides the whole outcome: a lone entity activates the trap, otherwise
            // the trap is unarmed without playing any effect.
            bool entityAloneOnSquare = IsEntityAloneOnSquare();

            if(entityAloneOnSquare) {
                activated = true;
                visual.SetActive( false );
                if(activeVisual != null) {
                    activeVisual.SetActive( true );
                }
                // The effect count reported is the base effects plus the trap effects, even though
                // the activation effects are what play next.
                OnTrapTrigger( triggerEntity, this, this.baseEffects.Count + this.trapEffects.Count, diceResult );

                yield return PlayEffectLogic(
                    onActivationTargetingConditions,
                    onActivationTrapEffects );
            } else {
                activated = false;
                armed = false;
                visual.SetActive( false );
                // Reports zero effects and no roll; armed is cleared, so later entries and disarm
                // attempts do nothing.
                OnTrapTrigger( triggerEntity, this, 0, null );
            }
        }

        protected override IEnumerator PlayTrapLogic( IEntity triggerEntity ) {
            var targets = new List<IEntity>();

            // The base targeting conditions fill targets, not the activation or deactivation
            // lists.
            foreach(var targeting in targetingConditions) {
                targeting.ValidateCondition( this, targets );
            }

            bool waitingForBaseEffect = true;
            // The base effect and the trap effects run at the same time on the shared coroutine
            // runner; each clears its own flag when done, and the loop below waits a frame at a
            // time until both have finished.
            GameEngine.CoroutineRunner.Invoke( PlayBaseEffect( this, () => { waitingForBaseEffect = false; } ) );

            bool waitingForEncounterEffects = true;
            GameEngine.CoroutineRunner.Invoke( PlayTrapEffect( this, targets, () => { waitingForEncounterEffects = false; } ) );

            while(waitingForBaseEffect || waitingForEncounterEffects) {
                yield return null;
            }
        }

        private IEnumerator PlayEffectLogic( List<BaseBehaviourCondition> conditions, List<BaseBehaviour> behaviours ) {
            var targets = new List<IEntity>();

            foreach(var targeting in conditions) {
                targeting.ValidateCondition( this, targets );
            }

            //Record result while waiting for coroutines
            bool waitingForEncounterEffects = true;

            // Run on the shared runner and awaited through the flag, so the effects go on even
            // when the caller started this on the trap itself.
            GameEngine.CoroutineRunner.Invoke( PlayEffects( this, targets, () => { waitingForEncounterEffects = false; }, behaviours ) );

            while(waitingForEncounterEffects) {
                yield return null;
            }
        }

        private IEnumerator PlayEffects( IEntity source, List<IEntity> targets, Action onDone, List<BaseBehaviour> behaviours ) {
            bool interrupt = false;
            Action onInterrupt = () => {
                interrupt = true;
            };

            // Behaviours run one after another, each awaited in full; onDone is called only after
            // the last one completes.
            foreach(BaseBehaviour effect in behaviours) {
                yield return effect.DoBehaviour( source, targets, onInterrupt );
            }

            onDone();
        }

        protected override IEnumerator InitTrapInfo( TrapInformation info ) {
            info.Init();
            yield break;
        }

        public override IEnumerator ApplyInteraction( InteractableAction action, IEntity source ) {
            if(action.Type != EInteractableActionType.DISARM_TRAP) {
                yield break;
            }

            if(!armed) {
                yield break;
            }

            int disarmBonus = source.GetStat( EStat.DisarmBonus );
            // Rolls against disarmDifficulty with the source's DisarmBonus stat; the upper bound
            // passed is int.MaxValue.
            DiceRollResult result = source.Dice.GetAttackDieRollResult( disarmDifficulty, disarmBonus, int.MaxValue, 0 );

            if(result.hitResult == EHitResult.Hit) {
                DisarmTrap( source, result );
            } else if(activated == false) {
                yield return TriggerTrap( source, result );
            } else {
                if(OnTrapFailDisarm != null) {
                    OnTrapFailDisarm( source, this, result );
                }

                source.ShowFloatingText( ScriptLocalization.Get( "InGame/HUD/Combat/DisarmFailed_ID" ), FloatingTextItem.FloatingTextType.Trigger );
            }
        }

        public override void OnPointerEnter() {
            base.OnPointerEnter();

            // The tooltip is shown only while activated, and the flag records it so OnPointerExit
            // removes only a tooltip this trap displayed.
            if(activated) {
                toolTipDisplayed = true;
                TrapToolTipInfo info = new TrapToolTipInfo( this, Transform, EDirection.Top, Vector2.zero );
                GameEngine.Module<IScreenModule>().ToolTipSystem.DisplayToolTip( ToolTipSystem.EToolTipType.TrapToolTip, info );
            }
        }

        public override void OnPointerExit() {
            base.OnPointerExit();

            if(toolTipDisplayed) {
                toolTipDisplayed = false;
                GameEngine.Module<IScreenModule>().ToolTipSystem.RemoveToolTip();
            }
        }

        public override void Dispose() {
            // Clears any tooltip this trap shows before teardown.
            OnPointerExit();

            this.gamePhasesModule.OnPreVilainPhase -= OnPreVilainPhase;

            // An activated trap is disarmed first, which starts its deactivation effects and hides
            // both visuals.
            if(activated) {
                DisarmTrap();
            }

            base.Dispose();
        }
    }
}

/*
 * Monster character that plays its turn by running three groups of behaviours in order: pre, main
 * and post. For each group, ChooseBehaviour takes the first ConditionalBehaviour whose condition
 * holds and lets it fill a fresh target list. The chosen behaviours then run one after another as
 * coroutines; the monster's death ends the turn, and an interrupt callback ends only the current
 * group. The class also shows the tooltip kind set in the inspector on hover, records boss kills
 * and analytics on death, and sets up the monster details on its life bar.
 */
using Core.Enum;
using I2.Loc;
using Modules.Actions;
using Modules.Behaviours;
using Modules.Screen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.Interface;
using UnityEngine;
namespace Modules.Character
{
    public class BaseMonster : BaseCharacter, IBaseMonster
    {
		/// <summary>
		/// A bit mask, so several subtypes can be combined; 0 means none are set.
		/// </summary>
		[BitMask(typeof(EMonsterSubType))]
		[SerializeField] protected EMonsterSubType monsterType = 0;
        /// <summary>
        /// Each list is scanned in order and only the first entry whose condition holds runs, so
        /// list order sets priority.
        /// </summary>
        [SerializeField] protected List<ConditionalBehaviour> preBehaviours;
        [SerializeField] protected List<ConditionalBehaviour> behaviours;
        [SerializeField] protected List<ConditionalBehaviour> postBehaviours;
        [SerializeField] protected ToolTipSystem.EToolTipType monsterTooltipType = ToolTipSystem.EToolTipType.GenericToolTip;
        [SerializeField] protected bool cannotBeCancelled;
        
        /// <summary>
        /// Both turn events start with an empty handler, so they can be invoked without a null
        /// check.
        /// </summary>
        public event System.Action<IEntity> MonsterTurnStart = (x) => {};

        public MonsterTurnOverEvent MonsterTurnOver = (x)=>{};

        private Core.Enum.EHero assignedHero;
        /// <summary>
        /// Records whether this monster opened a tooltip, so leaving the pointer only removes a
        /// tooltip it showed itself.
        /// </summary>
        private bool toolTipDisplayed = false;
        
        

        /// <summary>
        /// Stores the hero and, when the life bar is a MonsterLifeBar, refreshes its monster
        /// details; subclasses may override this.
        /// </summary>
        public virtual void AssignHero(Core.Enum.EHero hero)
        {
            this.assignedHero = hero;
            if (lifeBar != null && lifeBar.LifeBar is MonsterLifeBar)
            {
                (lifeBar.LifeBar as MonsterLifeBar).SetupMonsterDetail(this);
            }

           
        }




        /// <summary>
        /// MonsterTurnOver is raised after the action phase returns, whether or not the turn was
        /// skipped.
        /// </summary>
        public IEnumerator StartActionPhase(bool skipTurn = false)
        {
            MonsterTurnStart.Invoke(this);
            if (!skipTurn)
            {
                // Waits for the nested coroutine to finish before raising the turn-over event.
                yield return StartCoroutine(PlayActionPhase());

            }
            else
            {
                yield return null;
            }


            MonsterTurnOver.Invoke(this);
        }

        /// <summary>
        /// A dead monster skips the whole phase. In the pre and main groups, a death after any
        /// behaviour ends the phase, while in the post group it just stops that group, which is the
        /// last one anyway.
        /// </summary>
        public IEnumerator PlayActionPhase()
        {
            if (IsDead())
            {
                yield break;
            }
            List<IEntity> targets = new List<IEntity>();
            ReadOnlyCollection<BaseBehaviour> preB = ChooseBehaviour(targets, preBehaviours);
            bool interrupt=false;
            // Behaviours call this to stop the rest of their group; the flag is reset before the
            // next group starts, so an interrupt never carries over.
            var onInterrupt = new Action(() =>
            {
                interrupt = true;
                return;
            });
            foreach (var preBehaviour in preB)
            {
                yield return preBehaviour.DoBehaviour(this, targets, onInterrupt);
                if (IsDead())
                {
                    yield break;
                }
                if (interrupt)
                {
                    
                    break;
                }
            }

           // Each group gets its own target list, filled by the condition that selected it.
           targets= new List<IEntity>();
            var b = ChooseBehaviour(targets, behaviours);
            interrupt = false;
            foreach (var ba in b)
            {
                yield return ba.DoBehaviour(this, targets, onInterrupt);
                if (IsDead())
                {
                    yield break;
                }

                if (interrupt)
                {
                    break;
                }
            }

            targets = new List<IEntity>();
            var postB = ChooseBehaviour(targets, postBehaviours);
            interrupt = false;
            foreach (var postBehaviour in postB)
            {
                yield return postBehaviour.DoBehaviour(this, targets, onInterrupt);
                if (IsDead())
                {
                    break;
                }
                if (interrupt)
                {
                    break;
                }
            }

            yield break;
        }

        /// <summary>
        /// Returns the behaviours of the first entry whose FindBehaviour succeeds, which also adds
        /// targets to the passed list. With no match, or an empty list, it returns an empty
        /// collection so the caller's loop does nothing.
        /// </summary>
        private ReadOnlyCollection<BaseBehaviour> ChooseBehaviour(List<IEntity> targets, List<ConditionalBehaviour> be)
        {
            foreach (var conditionalBehaviour in be)
            {
                if (conditionalBehaviour.FindBehaviour(this, targets))
                {
                    return conditionalBehaviour.Behaviours;
                }
            }

            return new ReadOnlyCollection<BaseBehaviour>(new List<BaseBehaviour>());
        }
        
        

        /// <summary>
        /// Once the bar exists, passing EHero.None to AssignHero sets up the life bar's monster
        /// details.
        /// </summary>
        protected override IEnumerator InstantiateHpBar()
        {
            yield return base.InstantiateHpBar();
            AssignHero(EHero.None);
        }

        public EMonsterSubType MonsterType
        { get { return monsterType; } }

        public List<ConditionalBehaviour> PreBehaviours
        {
            get { return preBehaviours; }
        }

        public List<ConditionalBehaviour> Behaviours
        {
            get { return behaviours; }
        }

        public List<ConditionalBehaviour> PostBehaviours
        {
            get { return postBehaviours; }
        }

        public bool CannotBeCancelled
        {
            get { return cannotBeCancelled; }
        }

        public EHero AssignedHero
        {
            get { return assignedHero; }
        }

        /// <summary>
        /// Re-runs each group's condition check now, so the result holds only the behaviours of the
        /// entries that would be chosen at this moment, filtered to type T. For example, if the
        /// main group picks an entry with a move and an attack behaviour and T is the attack type,
        /// only the attack is returned. Targets collected along the way are discarded.
        /// </summary>
        public List<BaseBehaviour> GetAllBehavioursOfType<T>() where T : BaseBehaviour
        {
            
            List<BaseBehaviour> behaviours = new List<BaseBehaviour>();
            List<IEntity> targets = new List<IEntity>();
            var preB = ChooseBehaviour(targets, preBehaviours);
            behaviours.AddRange(
                new List<BaseBehaviour>(preB.Where(behaviour => behaviour is T)));
            targets = new List<IEntity>();
            var b = ChooseBehaviour(targets, this.behaviours);
            behaviours.AddRange(
                new List<BaseBehaviour>(b.Where(behaviour => behaviour is T)));
            targets = new List<IEntity>();
            var postB = ChooseBehaviour(targets, postBehaviours);
            behaviours.AddRange(
                new List<BaseBehaviour>(postB.Where(behaviour => behaviour is T)));
            return behaviours;
        }

        public override void OnPointerEnter()
        {
            // Dead monsters show no tooltip and skip the base hover handling.
            if (IsDead())
            {
                return;
            }
            base.OnPointerEnter();

            // Only the three enemy detail kinds open a tooltip here; any other setting, such as
            // the default GenericToolTip, leaves toolTipDisplayed false.
            switch (monsterTooltipType)
            {
                case ToolTipSystem.EToolTipType.EnemyDetailTooltip:
                    toolTipDisplayed = true;
                    var info = new EnemyDetailToolTipInfo(this, this.Transform, Board.EDirection.Top, Vector2.zero);
                    GameEngine.Module<IScreenModule>().ToolTipSystem.DisplayToolTip(ToolTipSystem.EToolTipType.EnemyDetailTooltip, info);
                    break;
                case ToolTipSystem.EToolTipType.EnemyLightDetailToolTip:
                    toolTipDisplayed = true;
                    var infoLight = new EnemyLightDetailToolTipInfo(this, this.Transform, Board.EDirection.Top, Vector2.zero);
                    GameEngine.Module<IScreenModule>().ToolTipSystem.DisplayToolTip(ToolTipSystem.EToolTipType.EnemyLightDetailToolTip, infoLight);
                    break;
                case ToolTipSystem.EToolTipType.EnemyMediumDetailToolTip:
                    toolTipDisplayed = true;
                    var infoMediu = new EnemyMediumDetailToolTipInfo(this, this.Transform, Board.EDirection.Top, Vector2.zero);
                    GameEngine.Module<IScreenModule>().ToolTipSystem.DisplayToolTip(ToolTipSystem.EToolTipType.EnemyMediumDetailToolTip, infoMediu);
                    break;
                default:
                    break;
            }
           
        }

       

        public override void OnPointerExit()
        {
            base.OnPointerExit();
            
            if (toolTipDisplayed)
            {
                toolTipDisplayed = false;
                GameEngine.Module<IScreenModule>().ToolTipSystem.RemoveToolTip();
            }
        }

		public void ToggleLineOfSightIcons(bool isEnabled)
        {
            var monsterLifeBar = lifeBar.LifeBar as MonsterLifeBar;
            if(monsterLifeBar != null)
            {
                monsterLifeBar.ToggleLineOfSightIcons(isEnabled);
            }
        }
        public override void Dispose()
        {
            // Closes any tooltip this monster opened before it is torn down.
            OnPointerExit();
			// Removes the monster's inventory from the inventory module when it has one.
			if (inventoryId != null)
            {
                Inventory.IInventoryModule invModule = GameEngine.Module<Inventory.IInventoryModule>();
                invModule.RemoveInventory(inventoryId);
            }
            base.Dispose();
        }

        public override void Die(IEntity source)
        {
            // Boss kills are counted per lower-cased id, so ids differing only in case share one
            // counter; the returned total is sent to analytics along with the defeat.
            if (this.Type == EEntityType.Villain)
            {
                string monsterId = this.Id.ToString().ToLower();
                var progressionModule = GameEngine.Module<IProgressionModule>();
                int bossKillCount = progressionModule.PlayerProgression.IncrementBossKillCount(monsterId);
                AnalyticsManager.BossDefeated(monsterId);
                AnalyticsManager.BossKillCount(monsterId, bossKillCount);
            }

            var gameSessionModule = GameEngine.Module<IGameSessionModule>();
            // The session is told of the death before statuses are cleared and base.Die runs.
            gameSessionModule.OnEnemyDeath(this);

            // NOTE : Clear any status left on the entity. This prevents monster
            // that died during this turn but still somehow a status effect from being
            // decremented.
            status.RemoveAllStatus(true);

            // Drops any tooltip still shown for the monster before the base death handling.
            this.OnPointerExit();
            base.Die(source);
        }


        public delegate void MonsterTurnOverEvent(IEntity monster);
    }
}
